/*
 * Builds a 2D Delaunay triangulation of 3D points, using only their X and Y, by inserting points
 * one at a time into an enclosing super triangle, and then answers elevation queries against the
 * resulting faces. Each public constructor first gathers points, either directly, from extents
 * corners, or from object positions via GetPositions. It then runs Calculate, which fills the
 * shared index arrays pt1/pt2/pt3 over the coordinate arrays ptx/pty/ptz. MakePtsFaces turns those
 * arrays into Faces. Z reads only Faces and PTS, so a constructor that has run Calculate must come
 * first; the parameterless constructor leaves Faces empty, and Z then returns its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVik.AutoCad;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;


namespace lorlaVik.Triangulate
{
    public class Triangulation
    {
        /// <summary>
        /// Tolerance used both to treat a Z as zero when skipping points and to drop points that
        /// coincide in plan with one already collected.
        /// </summary>
        internal const double DefaultPlaneDistanceTolerance = 1e-10;
        /// <summary>
        /// Number of input points; the three super triangle vertices are stored after them, at
        /// indices npts to npts+2.
        /// </summary>
        private int npts;
        /// <summary>
        /// Count of live triangles in pt1..pt3. Removal swaps the last triangle into the freed
        /// slot, so triangle order is not preserved.
        /// </summary>
        private int ntri;
        /// <summary>
        /// Vertex indices into ptx/pty/ptz. Slot i of pt1, pt2 and pt3 together form triangle i,
        /// with room for npts*2+1 triangles.
        /// </summary>
        private int[] pt1;
        private int[] pt2;
        private int[] pt3;
        /// <summary>
        /// Scratch directed-edge endpoints collected during one insertion; a pair set to -1 marks
        /// an edge shared by two removed triangles.
        /// </summary>
        private int[] ed1;
        private int[] ed2;
        /// <summary>
        /// Sized npts+3 so the three super triangle vertices, which have Z 0, fit after the input
        /// points.
        /// </summary>
        private double[] ptx;
        private double[] pty;
        private double[] ptz;

        public int Count { get; private set; }
        /// <summary>
        /// One three-point collection per final triangle, with the vertices in pt1, pt2, pt3 order.
        /// </summary>
        public List<Point3dCollection> Faces = new List<Point3dCollection>();
        /// <summary>
        /// Holds the very list passed to Calculate, assigned rather than rebuilt.
        /// </summary>
        public List<Point3d> PTS = new List<Point3d>();
        /// <summary>
        /// Filled through GetPositions only on the ObjectIdCollection path.
        /// </summary>
        public List<ObjectId> IDS = new List<ObjectId>();
        /// <summary>
        /// Triangulates the given points with no zero filtering or deduplication at this stage.
        /// Fewer than three points leave Count 0 and Faces empty.
        /// </summary>
        public Triangulation(List<Point3d> pts, bool skipzero = true, string cd = "")
        {
            Calculate(pts, skipzero,cd);
            // Taken from ntri after the triangles touching the super triangle have been removed.
            Count = ntri;
            Faces=MakePtsFaces();
            EDs.Princ("Count=" + Count.ToString() + " Faces=" + Faces.Count.ToString() + " pts=" + pts.Count.ToString() + " PTS=" + PTS.Count.ToString(), "");
        }
        public Triangulation(List<Extents3d> exts, bool skipzero = true, string cd = "")
        { 
            Triangulate(exts, skipzero, cd);
            Count = ntri;
            Faces = MakePtsFaces();
            EDs.Princ("Count=" + Count.ToString() + " Faces=" + Faces.Count.ToString() + " exts=" + exts.Count.ToString() + " PTS=" + PTS.Count.ToString(), "");
        }
        public Triangulation(ObjectIdCollection ids, bool skipzero = true, string cd = "")
        {
            Triangulate(ids, skipzero, cd);
            Count = ntri;
            Faces = MakePtsFaces();
            EDs.Princ("Count=" + Count.ToString() + " Faces=" + Faces.Count.ToString() + " ids=" + ids.Count.ToString() + " PTS=" + PTS.Count.ToString(), "");
        }
        public Triangulation()
        { }
        /// <summary>
        /// Returns Z at (x, y) on the plane through the three points. The normal n is the cross
        /// product of u = P2-P1 and v = P3-P1, and n·P + d = 0 is then solved for Z. Example: P1
        /// (0,0,0), P2 (1,0,0), P3 (0,1,1) give n (0,-1,1) and d 0, so Z equals y, which is 0.5 at
        /// (0.2, 0.5). When nz is 0 (a triangle that is vertical or collinear in plan) it returns
        /// 0.
        /// </summary>
        private double equation_plane(double x, double y, double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3)
        {
            double ux = x2 - x1;
            double uy = y2 - y1;
            double uz = z2 - z1;
            double vx = x3 - x1;
            double vy = y3 - y1;
            double vz = z3 - z1;
            double nx = uy * vz - vy * uz;
            double ny = vx * uz - ux * vz;
            double nz = ux * vy - uy * vx;
            double d = -nx * x1 - ny * y1 - nz * z1;
            if (nz != 0.0)
                return (-nx * x - ny * y - d) / nz;
            return 0.0;
        }
        /// <summary>
        /// Returns the planar Z of the first face whose outline contains p. For every face passed
        /// before that, p is projected onto each edge, and the Z of the closest projection is kept.
        /// Distance is measured with 3D DistanceTo, so p's own Z affects which edge wins. Because
        /// the search starts from 100000, a point outside all faces gets def unless some projection
        /// lies nearer than that.
        /// </summary>
        public double Z(Point3d p, double def = 0.0)
        {
            if (Faces.Count == 0 || PTS.Count == 0) return def;
            double mindist = 100000;
            foreach(var x in Faces)
            {
                if (AutoCad.Coords.Inside(p, x))
                    return equation_plane(p.X, p.Y, x[0].X, x[0].Y, x[0].Z, x[1].X, x[1].Y, x[1].Z, x[2].X, x[2].Y, x[2].Z);
                else
                {
                    var p1 = AutoCad.Point3dCollectionExtensions.Project(p, x[0], x[1], false);
                    if (mindist > p.DistanceTo(p1))
                    {
                        mindist = p.DistanceTo(p1);
                        def = p1.Z;
                    }
                    p1 = AutoCad.Point3dCollectionExtensions.Project(p, x[2], x[1], false);
                    if (mindist > p.DistanceTo(p1))
                    {
                        mindist = p.DistanceTo(p1);
                        def = p1.Z;
                    }
                    p1 = AutoCad.Point3dCollectionExtensions.Project(p, x[0], x[2], false);
                    if (mindist > p.DistanceTo(p1))
                    {
                        mindist = p.DistanceTo(p1);
                        def = p1.Z;
                    }
                }
            }
            return def;
        }
        /// <summary>
        /// Builds a new list from the first ntri slots of pt1..pt3; after Calculate, none of those
        /// slots refers to a super triangle vertex. The list is empty when no triangulation was
        /// computed.
        /// </summary>
        public List<Point3dCollection> MakePtsFaces()
        {
            var res = new List<Point3dCollection>();
            if (ntri > 0)
                for (int i = 0; i < ntri; i++)
                    res.Add(new Point3dCollection { new Point3d(ptx[pt1[i]], pty[pt1[i]], ptz[pt1[i]]), new Point3d(ptx[pt2[i]], pty[pt2[i]], ptz[pt2[i]]), new Point3d(ptx[pt3[i]], pty[pt3[i]], ptz[pt3[i]]) });

            return res;
        }

        /// <summary>
        /// Finds the circumcenter in plan where the perpendicular bisectors of edges 1-2 and 2-3
        /// meet. r is set to the squared distance from the center to vertex 2, the form Calculate
        /// compares against. When edge 1-2 or edge 2-3 is horizontal, its bisector is vertical, so
        /// the center's X is that edge's midpoint X and its Y comes from the other bisector.
        /// Returns false when all Y values match or the two bisector slopes agree within 1e-06; the
        /// center is then vertex 1.
        /// </summary>
        bool circum(double x1, double y1, double x2, double y2, double x3, double y3, ref double xc, ref double yc, ref double r)
        {
            bool noProblem = true;
            double fm, fb, fc, fe, fCenterX, fCenterY;
            double dx, dy;

            /* check for coincident points */
            if (Math.Abs(y1 - y2) < 1e-06 && Math.Abs(y2 - y3) < 1e-06)
            {
                noProblem = false;
                xc = x1;
                yc = y1;
                r = 1e+12; ;
            }
            else if (Math.Abs(y2 - y1) < 1e-06)
            {
                fc = -(x3 - x2) / (y3 - y2);
                fe = (x2 + x3) / 2.0f;
                fCenterY = (y2 + y3) / 2.0f;
                fCenterX = (x2 + x1) / 2.0f;
                xc = fCenterX;
                yc = fc * (fCenterX - fe) + fCenterY;
            }
            else if (Math.Abs(y3 - y2) < 1e-06)
            {
                fm = -(x2 - x1) / (y2 - y1);
                fb = (x1 + x2) / 2.0f;
                fCenterY = (y1 + y2) / 2.0f;
                fCenterX = (x3 + x2) / 2.0f;
                xc = fCenterX;
                yc = fm * (fCenterX - fb) + fCenterY;
            }
            else
            {
                fm = -(x2 - x1) / (y2 - y1);
                fc = -(x3 - x2) / (y3 - y2);
                if (Math.Abs(fm - fc) < 1e-06)
                {
                    noProblem = false;
                    xc = x1;
                    yc = y1;
                    r = 1e+12; ;
                }
                else
                {
                    fb = (x1 + x2) / 2.0f;
                    fe = (x2 + x3) / 2.0f;
                    fCenterY = (y1 + y2) / 2.0f;
                    fCenterX = (y2 + y3) / 2.0f;
                    xc = (fm * fb - fc * fe + fCenterX - fCenterY) / (fm - fc);
                    yc = fm * (xc - fb) + fCenterY;
                }
            }

            dx = x2 - xc;
            dy = y2 - yc;
            r = dx * dx + dy * dy;
            return noProblem;
        }
        /// <summary>
        /// Collects the corner coordinates of every extents. When skipzero is set, a point whose Z
        /// is zero within tolerance is skipped. A point lying in plan within tolerance of one
        /// already kept is also skipped, so the first Z wins.
        /// </summary>
        private void Triangulate(List<Extents3d> exts, bool skipzero, string cd = "")
        {
            List<Point3d> pts = new List<Point3d>();
            foreach (Extents3d ext in exts)
                foreach (var p in ext.Coordinates())
                {
                    var z = p.Z;
                    if (skipzero && z.Eq(0, DefaultPlaneDistanceTolerance)) continue;
                    if (!pts.Any(x => x.NoZ().DistanceTo(p.NoZ()) < DefaultPlaneDistanceTolerance))
                        pts.Add(p);
                }
            Calculate(pts, skipzero,cd);
        }
        /// <summary>
        /// GetPositions fills IDS through the ref argument alongside the returned points.
        /// </summary>
        private void Triangulate(ObjectIdCollection ids, bool skipzero, string cd = "")
        {
            var pts = ids.GetPositions(ref IDS, skipzero, cd);
            Calculate(pts, skipzero, cd);
        }
        /// <summary>
        /// Bowyer–Watson insertion: each point removes every triangle whose circumcircle contains
        /// it, and the resulting cavity is refilled with triangles fanned from that point. With
        /// fewer than three points nothing is computed, and ntri stays 0 on a fresh instance.
        /// </summary>
        private void Calculate(List<Point3d> pts, bool skipzero, string cd = "")
        {
            PTS = pts;
            npts = PTS.Count;
            if (npts >= 3)
            {
                int trnum, tptnum, edgenum;
                int err_circum_num = 0;

                ptx = new double[npts + 3];
                pty = new double[npts + 3];
                ptz = new double[npts + 3];
                pt1 = new int[npts * 2 + 1];
                pt2 = new int[npts * 2 + 1];
                pt3 = new int[npts * 2 + 1];

                // Cached circumcenter and squared radius per triangle slot, kept aligned with
                // pt1..pt3 by every swap.
                double[] center_x = new double[npts * 2 + 1];
                double[] center_y = new double[npts * 2 + 1];
                double[] center_r = new double[npts * 2 + 1];

                ed1 = new int[(npts * 2 + 1) * 3];
                ed2 = new int[(npts * 2 + 1) * 3];

                edgenum = 0;
                int i;
                for (i = 0; i < npts; i++)
                {
                    Point3d ptt = pts[i];
                    ptx[i] = ptt.X;
                    pty[i] = ptt.Y;
                    ptz[i] = ptt.Z;
                    edgenum++;
                }


                var xmin = ptx[0];
                var xmax = xmin;
                var ymin = pty[0];
                var ymax = ymin;

                for (i = 0; i < npts; i++)
                {
                    if (ptx[i] < xmin) xmin = ptx[i];
                    if (ptx[i] > xmax) xmax = ptx[i];
                    if (pty[i] < ymin) ymin = pty[i];
                    if (pty[i] > ymax) ymax = pty[i];
                }

                // The super triangle is sized from the larger side, dmax, of the bounding box.
                // Example: X 0..10 and Y 0..4 give dmax 10 and a middle of (5,2), so the vertices
                // are (-15,-8), (25,-8) and (5,22).
                var dx = xmax - xmin;
                var dy = ymax - ymin;
                var dmax = (dx < dy) ? dy : dx;
                var xmid = (xmin+xmax) / 2.0;
                var ymid = (ymin+ymax) / 2.0;

                i = npts;
                ptx[i] = xmid - (2.0 * dmax);
                pty[i] = ymid - (dmax);
                ptz[i] = 0.0;
                pt1[0] = i;
                i++;
                ptx[i] = xmid + (2.0 * dmax);
                pty[i] = ymid - (dmax);
                ptz[i] = 0.0;
                pt2[0] = i;
                i++;
                ptx[i] = xmid;
                pty[i] = ymid + (2.0 * dmax);
                ptz[i] = 0.0;
                pt3[0] = i;

                // Insertion starts from the super triangle alone, and its circumcircle is cached
                // in slot 0.
                ntri = 1;

                circum(ptx[pt1[0]], pty[pt1[0]], ptx[pt2[0]], pty[pt2[0]],
                    ptx[pt3[0]], pty[pt3[0]],
                    ref center_x[0], ref center_y[0], ref center_r[0]);

                for (tptnum = 0; tptnum < npts; tptnum++)
                {
                    edgenum = 0;
                    // xmin and ymin are reused here to hold the X and Y of the point being
                    // inserted.
                    xmin = ptx[tptnum];
                    ymin = pty[tptnum];
                    for (trnum = 0; trnum < ntri; trnum++)
                    {
                        var xc = center_x[trnum] - xmin;
                        var yc = center_y[trnum] - ymin;
                        // A triangle is invalidated when the point lies strictly inside its
                        // circumcircle, so a point exactly on the circle keeps the triangle. The
                        // triangle's three directed edges are saved, the last triangle is moved
                        // into its slot, and trnum-- makes the moved one be checked too.
                        if ((xc * xc + yc * yc) < center_r[trnum])
                        {
                            ed1[edgenum] = pt1[trnum];
                            ed2[edgenum] = pt2[trnum];
                            edgenum++;
                            ed1[edgenum] = pt2[trnum];
                            ed2[edgenum] = pt3[trnum];
                            edgenum++;
                            ed1[edgenum] = pt3[trnum];
                            ed2[edgenum] = pt1[trnum];
                            edgenum++;
                            ntri--;
                            pt1[trnum] = pt1[ntri];
                            pt2[trnum] = pt2[ntri];
                            pt3[trnum] = pt3[ntri];
                            center_x[trnum] = center_x[ntri];
                            center_y[trnum] = center_y[ntri];
                            center_r[trnum] = center_r[ntri];
                            trnum--;
                        }
                    }
                    // An edge shared by two removed triangles appears once in each direction. Both
                    // copies are blanked, so only the cavity outline remains.
                    for (i = 0; i < edgenum - 1; i++)
                    {
                        for (var j = i + 1; j < edgenum; j++)
                        {
                            if ((ed1[i] == ed2[j]) && (ed2[i] == ed1[j]))
                            {
                                ed1[i] = -1; ed2[i] = -1;
                                ed1[j] = -1; ed2[j] = -1;
                            }
                        }
                    }

                    // Each surviving outline edge is joined to the new point and its circumcircle
                    // is cached. A collinear result is counted in err_circum_num but is still
                    // added.
                    for (i = 0; i < edgenum; i++)
                    {
                        if ((ed1[i] >= 0) && (ed2[i] >= 0))
                        {
                            pt1[ntri] = ed1[i];
                            pt2[ntri] = ed2[i];
                            pt3[ntri] = tptnum;
                            if (!circum(
                                ptx[pt1[ntri]], pty[pt1[ntri]],
                                ptx[pt2[ntri]], pty[pt2[ntri]],
                                ptx[pt3[ntri]], pty[pt3[ntri]],
                                ref center_x[ntri], ref center_y[ntri],
                                ref center_r[ntri])) err_circum_num++;

                            ntri++;
                        }
                    }
                }

                // Triangles that use any super triangle vertex (index >= npts) are dropped with
                // the same swap-and-recheck pattern.
                for (i = 0; i < ntri; i++)
                {

                    if ((pt1[i] >= npts) ||
                            (pt2[i] >= npts) ||
                            (pt3[i] >= npts))
                    {
                        ntri--;
                        pt1[i] = pt1[ntri];
                        pt2[i] = pt2[ntri];
                        pt3[i] = pt3[ntri];
                        center_x[i] = center_x[ntri];
                        center_y[i] = center_y[ntri];
                        center_r[i] = center_r[ntri];
                        i--;
                    }
                }
            }
        }
    }
}
