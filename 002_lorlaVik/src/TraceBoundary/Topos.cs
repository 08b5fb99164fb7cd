/*
 * Turns a set of CAD curves into closed polyline regions using the NetTopologySuite Polygonizer.
 * Curves are exploded into two-point segments, with arcs split using a marker pattern of segment
 * lengths at both ends. Segment endpoints are rounded, snapped together and deduplicated, then
 * polygonized. Each polygon's rings are converted back to Polylines, and runs between markers are
 * rebuilt as a single bulged arc vertex. Centroids and areas go into caller-supplied collections
 * in the same order as the regions, while cut edges and dangles are only reported on the command
 * line.
 */
using lorlaVik.AutoCad;
using NetTopologySuite.Densify;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Polygonize;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using System.Windows.Forms;

namespace TraceBoundary
{
	/// <summary>
	/// Holds only static methods and no fields, so calls share no state beyond the collections
	/// passed in.
	/// </summary>
	public class Topos
	{
        /// <summary>
        /// Vẽ Polygon từ 1 nhóm Curve
        /// </summary>
        /// <param name="inputdbs"></param>
        /// <param name="smooth"></param>
        /// <returns>List các khu vực được tạo, mỗi phần tử trong List gồm 1 Polyline ngoài cùng và các Polyline bên trong</returns>
        public static List<DBObjectCollection> CurveToRegion(DBObjectCollection inputdbs, int smooth = 10)
        {
            // Callers that don't need centroids or areas get throwaway collections, so only the
            // returned regions reach them.
            Point3dCollection centerpts = new Point3dCollection();
            List<double> ds = new List<double>();
            return CurveToRegion(inputdbs, centerpts, ref ds, smooth);
        }

        /// <summary>
        /// Vẽ Polygon từ 1 nhóm Curve
        /// </summary>
        /// <param name="inputdbs"></param>
        /// <param name="smooth"></param>
        /// <returns>List các khu vực được tạo, mỗi phần tử trong List gồm 1 Polyline ngoài cùng và các Polyline bên trong</returns>
        public static List<DBObjectCollection> CurveToRegion(DBObjectCollection inputdbs, Point3dCollection centerpts, int smooth = 10)
        {
            List<double> ds = new List<double>();
            return CurveToRegion(inputdbs, centerpts, ref ds, smooth);
        }

        /// <summary>
        /// Each returned collection holds the outer ring as element 0, followed by any hole rings.
        /// For every region, one centroid (z = 0) is appended to centerpts and its area to ds, so
        /// these new entries line up by index with the returned list. With fewer than three
        /// segments no polygon can close, and the result is empty.
        /// </summary>
        public static List<DBObjectCollection> CurveToRegion(DBObjectCollection inputdbs, Point3dCollection centerpts, ref List<double> ds, int smooth)
        {
            List<DBObjectCollection> regs = new List<DBObjectCollection>();
            List<Geometry> lines = LineToGeometry(inputdbs, smooth);
            if (lines.Count >= 3)
            {
                // With false, every face the edges enclose is returned, so an island appears both
                // as a hole of its surrounding polygon and as a region of its own.
                Polygonizer plgn = new Polygonizer(extractOnlyPolygonal: false);
                plgn.Add(lines);
                foreach (Geometry g in plgn.GetPolygons())
                {
                    DBObjectCollection dbs = new DBObjectCollection();
                    var pol = g as Polygon;
                    if (pol != null && pol.GeometryType == "Polygon")
                    {
                        NetTopologySuite.Geometries.LineString outer = pol.ExteriorRing;
                        NetTopologySuite.Geometries.LineString[] holes = pol.InteriorRings;

                        Polyline pl = LineStringToPolyline(outer);
                        if (pl != null)
                        {
                            dbs.Add(pl);
                            foreach (NetTopologySuite.Geometries.LineString line in holes)
                            {
                                Polyline pl1 = LineStringToPolyline(line);
                                if (pl1 != null)
                                {
                                    dbs.Add(pl1);
                                }
                            }
                            // The centroid and area are recorded only after the outer ring
                            // converted, keeping centerpts and ds aligned with regs.
                            Point3d cpt = new Point3d(pol.Centroid.X, pol.Centroid.Y, 0);
                            centerpts.Add(cpt);
                            ds.Add(pol.Area);
                            regs.Add(dbs);
                        }
                    }
                }
                // Cut edges and dangles never become regions; they are echoed as WKT so the user
                // can locate crossings and open ends.
                foreach (Geometry g in plgn.GetCutEdges())
                {
                    if (g.OgcGeometryType == OgcGeometryType.LineString)
                    {
                        LineString cutEdge = (LineString)g;
                        // cutEdge is a crossing or otherwise invalid connection
                        lorlaVik.AutoCad.EDs.Princ(Defs.T("Đường giao cắt, chồng nhau: ","Crossing / overlapping line: ") + cutEdge.ToText(), "");
                    }
                }
                foreach (Geometry g in plgn.GetDangles())
                {
                    if (g.OgcGeometryType == OgcGeometryType.LineString)
                    {
                        LineString dangle = (LineString)g;
                        lorlaVik.AutoCad.EDs.Princ(Defs.T("Đường treo: ", "Dangling line: ") + dangle.ToText(), "");
                    }
                }
            }
            return regs;
        }

        // Chuyển Curve <==> Geometry
        private static List<NetTopologySuite.Geometries.Geometry> LineToGeometry(DBObjectCollection dbs, int smooth)
        {
            // The language flag only selects the text of the confirmation dialog.
            bool VIE = Defs.Vie();
            List<NetTopologySuite.Geometries.Geometry> lines = new List<NetTopologySuite.Geometries.Geometry>();
            // The input is cloned before exploding, and the count checked is that of the exploded
            // pieces. Cancelling the dialog returns an empty list, so the caller finds no regions.
            DBObjectCollection dbs1 = DBObjectCollectionExtensions.Explode(dbs.Clone());
            if (dbs1.Count > 1000)
            {
                if (MessageBox.Show(
                    (VIE ? "Số lượng đối tượng quá lớn (" : "The number of Boundary is too much (") +
                    dbs1.Count.ToString() + ")" + "\n" +
                    (VIE ? "Bạn có muốn tiếp tục không?" : "Do you want to continue?"),
                    VIE ? "Nguy hiểm!" : "Warning",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning
                ) != DialogResult.OK)
                    return lines;
            }

            // Every entry is a two-point segment; arcs and other curves have already been cut into
            // short chords.
            List<Point3dCollection> pss = ExplodeToLines(CurveExtensions.BreakInSets(dbs1));
            List<Point3dCollection> pss1 = new List<Point3dCollection>();
            List<Point3d> pts = new List<Point3d>();
            // The rounding step and the snap radius both come from smooth: with smooth = 10, ex =
            // 1e-10 and endpoints within 1e-7 of an earlier point are moved onto it.
            double ex = Math.Pow(0.1, smooth);
            foreach (var x in pss)
            {
                // Snapping to the first earlier point in range makes touching ends share exactly
                // the same coordinates, which the Polygonizer needs to join edges.
                Point3d pt0 = Coords.Round(x[0], smooth);
                foreach (Point3d pt in pts)
                {
                    if (pt.DistanceTo(pt0) < 1000 * ex)
                    {
                        pt0 = pt;
                        break;
                    }
                }
                Point3d pt1 = Coords.Round(x[1], smooth);
                foreach (Point3d pt in pts)
                {
                    if (pt.DistanceTo(pt1) < 1000 * ex)
                    {
                        pt1 = pt;
                        break;
                    }
                }
                // Snapped endpoints are remembered so later segments snap to them too; the search
                // is linear, so cost grows with the square of the segment count.
                if (!pts.Contains(pt0))
                    pts.Add(pt0);
                if (!pts.Contains(pt1))
                    pts.Add(pt1);
                // Segments that collapse to a point after rounding and snapping are dropped.
                if (pt0.DistanceTo(pt1) == 0)
                    continue;
                // Both directions of each accepted segment are stored, so a repeat in either
                // direction (summed end distances below ex) is skipped.
                if (pss1.Any(p => p[0].DistanceTo(pt0) + p[1].DistanceTo(pt1) < ex))
                    continue;

                pss1.Add(new Point3dCollection { pt0, pt1 });
                pss1.Add(new Point3dCollection { pt1, pt0 });
                // Only X and Y are kept; Z is discarded.
                NetTopologySuite.Geometries.LineString line1 = new NetTopologySuite.Geometries.LineString(
                    new NetTopologySuite.Geometries.Coordinate[] {
                            new NetTopologySuite.Geometries.Coordinate(pt0.X, pt0.Y),
                            new NetTopologySuite.Geometries.Coordinate(pt1.X, pt1.Y)
                        });
                lines.Add(line1);

            }
            return lines;
        }

        /// <summary>
        /// Copies the coordinates straight into a polyline through Curves.FromVertexs, with no arc
        /// recognition and no reordering.
        /// </summary>
        private static Polyline LineStringToPolyline1(NetTopologySuite.Geometries.LineString lstr)
        {
            Point3dCollection pts = new Point3dCollection();
            Coordinate[] coords = ((NetTopologySuite.Geometries.Geometry)lstr).Coordinates;
            for (int i = 0; i < coords.Length; i++)
            {
                pts.Add(new Point3d(coords[i].X, coords[i].Y, 0));
            }
            return Curves.FromVertexs(pts);
        }

        /// <summary>
        /// The bulge is tan(sweep / 4), negated for clockwise. For example, start 350° and end 10°
        /// gives start −10°, a sweep of 20° and a bulge of tan(5°) ≈ 0.0875; a half circle gives
        /// tan(45°) = 1.
        /// </summary>
        public static double BulgeFromCurve(CircularArc3d a, bool clockwise)
        {
            double b = 0;
            double x1;
            // Shifting the start down by 2π keeps the sweep positive when the arc crosses angle
            // zero.
            if (a.StartAngle > a.EndAngle)
                x1 = a.StartAngle - 2 * Math.PI;
            else
                x1 = a.StartAngle;
            b = Math.Tan((a.EndAngle - x1) / 4);
            if (clockwise)
            {
                b = -b;
            }

            return b;
        }

        /// <summary>
        /// Drops repeated consecutive coordinates, then rotates the closed ring to begin at the
        /// start of its longest segment before building the polyline.
        /// </summary>
        private static Polyline LineStringToPolyline(NetTopologySuite.Geometries.LineString lstr)
        {
            Point3dCollection pts = new Point3dCollection();
            Coordinate[] coords = ((NetTopologySuite.Geometries.Geometry)lstr).Coordinates;

            // c1 phần tử thừa phát sinh từ chuyển đổi
            int nn0 = 0;
            double maxdst = 0;
            for (int i = 0; i < coords.Length; i++)
            {
                Point3d p = new Point3d(coords[i].X, coords[i].Y, 0);
                if (pts.Count > 0)
                {
                    // A zero-length step from the previous kept point is ignored, so duplicates
                    // never become vertices.
                    if (p.DistanceTo(pts.Last()) == 0)
                        continue;
                    // nn0 is recorded as the index of the previous point, making it the start of
                    // the longest segment found so far; ties keep the earlier one.
                    if (p.DistanceTo(pts.Last()) > maxdst)
                    {
                        maxdst = p.DistanceTo(pts.Last());
                        nn0 = pts.Count - 1;
                    }
                }
                pts.Add(p);
            }
            // The rotation copies pts[nn0 .. Count−2] and then pts[0 .. nn0], omitting the last
            // point, which repeats the first. For example, ring A,B,C,D,A with longest segment C–D
            // gives C,D,A,B,C. Starting on a long segment makes a run of short arc chords less
            // likely to be split across the ring's start and end.
            Point3dCollection pts1 = new Point3dCollection();
            for (int i = nn0; i < pts.Count - 1; i++)
            {
                pts1.Add(pts[i]);
            }
            for (int i = 0; i <= nn0; i++)
            {
                pts1.Add(pts[i]);
            }
            return LineStringToPolyline(pts1);
        }

        /// <summary>
        /// Chuyển đổi từ 1 danh sách các điểm sang 1 Polyline
        /// </summary>
        /// <param name="pts">Danh sách các điểm đầu vào</param>
        /// <returns>1 Polyline</returns>
        public static Polyline LineStringToPolyline(Point3dCollection pts)
        {
            // Walks segment starts and emits a vertex for each. When a segment run matches the
            // 0.4, 0.2, 0.4 marker pattern written by ExplodeToLines at both ends of an arc, the
            // whole run becomes one bulged vertex.
            Polyline pl = new Polyline();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                // The marker tests read up to pts[i + 3] and beyond, so arc detection is only
                // tried while enough points remain.
                if (i < pts.Count - 7)
                {
                    double dst = pts[i].DistanceTo(pts[i + 1]);
                    // Segments shorter than 0.0001 are skipped, so their start point never becomes
                    // a vertex.
                    if (dst < 0.0001)
                        continue;
                    // The start marker has lengths dst, dst/2, dst within 0.1% of dst. For an arc
                    // of length 20 (δ = 1), the first three chords measure about 0.4, 0.2 and 0.4,
                    // which passes, while the plain δ-long chords never do.
                    if (Math.Abs(dst - 2 * pts.Dist(i + 1, i + 2)) < 0.001 * dst &&
                    Math.Abs(dst - pts.Dist(i + 3, i + 2)) < 0.001 * dst)
                    {
                        int n1 = i + 4;
                        bool ok = false;
                        // Searches forward for the end marker, the same three lengths starting at
                        // n1. With an arc's points at indices 0..24, the start marker is segments
                        // 0–2, the full segments are 3–20 and the end marker is 21–23, so n1 = 21.
                        for (; n1 < pts.Count - 3; n1++)
                        {
                            if (Math.Abs(dst - pts.Dist(n1, n1 + 1)) < 0.001 * dst
                            && Math.Abs(dst - 2 * pts.Dist(n1 + 2, n1 + 1)) < 0.001 * dst
                            && Math.Abs(dst - pts.Dist(n1 + 2, n1 + 3)) < 0.001 * dst)
                            {
                                ok = true;
                                break;
                            }
                        }
                        if (ok)
                        {
                            // The arc is fitted through the run's first point, its middle point
                            // and its last point. In the example, the middle index (0 + 24) / 2 =
                            // 12 lies at 10δ, halfway along the arc.
                            double blg = BulgeFromCurve(new CircularArc3d(
                                pts[i],
                                pts[(int)(0.5 * (i + n1 + 3))],
                                pts[n1 + 3]),
                                clockwise: Coords.IsClockwise(new Point3dCollection { pts[i], pts[(int)(0.5 * (i + n1 + 3))], pts[n1 + 3] })
                                );
                            pl.AddVertexAt(pl.NumberOfVertices, pts[i].To2d(), blg, 0, 0);
                            pl.AddVertexAt(pl.NumberOfVertices, pts[n1 + 3].To2d(), 0, 0, 0);
                            // Together with the loop increment, this starts the next pass at
                            // pts[n1 + 3], the arc's end point, so no interior chord point becomes
                            // a vertex.
                            i = n1 + 2;
                            continue;
                        }
                    }
                }
                pl.AddVertexAt(pl.NumberOfVertices, pts[i].To2d(), 0, 0, 0);
            }
            // The loop adds only segment start points, so one more vertex is appended to finish
            // the polyline.
            pl.AddVertexAt(pl.NumberOfVertices, pts.Last(1).To2d(), 0, 0, 0);
            return pl;
        }

        /// <summary>
        /// Keeps the first of any segments that match after rounding to smooth decimals, in either
        /// direction; zero-length segments are dropped, and the kept entries are the original
        /// unrounded ones.
        /// </summary>
        public static List<Point3dCollection> PurgePtss(List<Point3dCollection> ptss, int smooth = 7)
        {
            List<Point3dCollection> ptss1 = new List<Point3dCollection>();
            HashSet<string> uniquePts = new HashSet<string>();
            foreach (Point3dCollection pp in ptss)
            {
                Point3d pt0 = Coords.Round(pp[0], smooth);
                Point3d pt1 = Coords.Round(pp[1], smooth);
                if (pt0.DistanceTo(pt1) != 0)
                {
                    // Both direction keys go into the set, so a reversed copy of a kept segment
                    // counts as a duplicate.
                    string l = pt0.X.ToString() + "," + pt0.Y.ToString() + " " + pt1.X.ToString() + "," + pt1.Y.ToString();
                    string l2 = pt1.X.ToString() + "," + pt1.Y.ToString() + " " + pt0.X.ToString() + "," + pt0.Y.ToString();
                    if (!uniquePts.Contains(l) && !uniquePts.Contains(l2))
                    {
                        uniquePts.Add(l);
                        uniquePts.Add(l2);
                        ptss1.Add(pp);
                    }
                }
            }
            return ptss1;
        }

        /// <summary>
        /// Every exploded curve becomes two-point segments. Lines stay whole and other curves get
        /// 20 pieces by length. Arcs get the same pieces but with their first and last pieces split
        /// 0.4/0.2/0.4, which LineStringToPolyline later uses to recognise the arc.
        /// </summary>
        public static List<Point3dCollection> ExplodeToLines(DBObjectCollection dbs)
        {
            // The division count fixes the arc marker geometry: δ = length / 20, so each marker's
            // middle chord is 0.2δ.
            int ndiv = 20;
            List<Point3dCollection> ptss = new List<Point3dCollection>();
            foreach (var t in dbs.Explode())
            {
                Curve c = t as Curve;
                double length = Curves.Length(c);
                if (c != null)
                {
                    Line line = c as Line;
                    if (line != null)
                    {
                        ptss.Add(new Point3dCollection { line.StartPoint, line.EndPoint });
                        continue;
                    }
                    Arc arc = c as Arc;
                    if (arc != null)
                    {
                        // The first full piece (0 to δ) is replaced by three chords ending at
                        // 0.4δ, 0.6δ and δ.
                        double delta = arc.Length / ndiv;
                        ptss.Add(new Point3dCollection { arc.StartPoint, arc.GetPointAtDist(0.4 * delta) });
                        ptss.Add(new Point3dCollection { arc.GetPointAtDist(0.4 * delta), arc.GetPointAtDist(0.6 * delta) });
                        ptss.Add(new Point3dCollection { arc.GetPointAtDist(0.6 * delta), arc.GetPointAtDist(delta) });
                        // Pieces 1..18 are plain δ-long chords from δ to 19δ.
                        for (int i = 1; i < ndiv - 1; i++)
                        {
                            ptss.Add(new Point3dCollection {
                                c.GetPointAtDist(i * length / ndiv),
                                c.GetPointAtDist((i + 1) * length / ndiv)
                            });
                        }
                        // The last piece (19δ to 20δ) is split the same way, mirroring the start
                        // marker.
                        ptss.Add(new Point3dCollection { c.GetPointAtDist((ndiv - 1) * length / ndiv), arc.GetPointAtDist(((ndiv - 1) * length / ndiv) + 0.4 * delta) });
                        ptss.Add(new Point3dCollection { c.GetPointAtDist((ndiv - 1) * length / ndiv + 0.4 * delta), arc.GetPointAtDist((ndiv - 1) * length / ndiv + 0.6 * delta) });
                        ptss.Add(new Point3dCollection { arc.GetPointAtDist((ndiv - 1) * length / ndiv + 0.6 * delta), arc.EndPoint });
                        continue;
                    }

                    // Curves that are neither lines nor arcs are split into 20 equal-length pieces
                    // without markers, so they come back as straight vertices.
                    for (int i = 0; i < ndiv; i++)
                    {
                        ptss.Add(new Point3dCollection {
                            c.GetPointAtDist(i * length / ndiv),
                            c.GetPointAtDist((i + 1) * length / ndiv)
                        });
                    }
                }
            }
            return ptss;
        }

        /// <summary>
        /// Tạo các polygon khít vào 1 nhóm đường kín (Giao điểm chỉ trùng 1 điểm)
        /// </summary>
        /// <param name="dbs">Nhóm đối tượng đầu vào</param>
        /// <param name="smooth">Cấp làm tròn đầu vào (số chữ số thập phân)</param>
        /// <returns></returns>
        public static DBObjectCollection CurveToPolygonizer(DBObjectCollection dbs, int smooth)
        {
            // Returns only the outer boundary of each region, discarding hole rings, centroids and
            // areas.
            Point3dCollection centerpts = new Point3dCollection();
            List<double> ds = new List<double>();
            return CurveToPolygonizer(dbs, centerpts, ref ds, smooth);
        }

        /// <summary>
        /// Keeps only the Polyline entries of the outer boundaries; centerpts and ds still receive
        /// one entry per region.
        /// </summary>
        public static List<Polyline> CurveToPolylineList(DBObjectCollection dbs, Point3dCollection centerpts, ref List<double> ds, int smooth)
        {
            List<Polyline> pls = new List<Polyline>();
            DBObjectCollection dbstemp = CurveToPolygonizer(dbs, centerpts, ref ds, smooth);
            if (dbstemp.Count > 0)
                foreach (DBObject db in dbstemp)
                {
                    Polyline pl = db as Polyline;
                    if (pl != null)
                        pls.Add(pl);
                }

            return pls;
        }

        /// <summary>
        /// Returns the first outer boundary found for a single object, or null when none forms. The
        /// exact-type test excludes subclasses of Polyline.
        /// </summary>
        public static Polyline CurveToPolyline(DBObject db, int smooth)
        {
            Point3dCollection centerpts = new Point3dCollection();
            List<double> ds = new List<double>();
            Polyline rs = null;
            DBObjectCollection dbstemp = CurveToPolygonizer(new DBObjectCollection { db }, centerpts, ref ds, smooth);
            if (dbstemp.Count > 0)
                foreach (DBObject dbtemp in dbstemp)
                {
                    if (typeof(Polyline) == dbtemp.GetType())
                    {
                        rs = dbtemp as Polyline;
                        break;
                    }
                }
            return rs;
        }
        /// <summary>
        /// Every region from CurveToRegion contains at least its outer ring, so the returned
        /// boundaries stay index-aligned with the entries this call appends to centerpts and ds.
        /// </summary>
        public static DBObjectCollection CurveToPolygonizer(DBObjectCollection dbs, Point3dCollection centerpts, ref List<double> ds, int smooth)
        {
            DBObjectCollection rs = new DBObjectCollection();
            foreach (DBObjectCollection dbs1 in CurveToRegion(dbs, centerpts, ref ds, smooth))
            {
                if (dbs1.Count > 0)
                {
                    rs.Add(dbs1[0]);
                }
            }
            return rs;
        }
    }
}
