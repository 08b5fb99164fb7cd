/*
 * Turns loose CAD curves into closed outlines by handing their straight segments to the
 * NetTopologySuite polygonizer and converting the resulting rings back into polylines.
 * LineToGeometry rounds, de-duplicates and flattens the curves into two-point line strings.
 * FindContours and TraceBoundarySimple polygonize those segments and pass each exterior ring
 * through the two LineStringToPolyline overloads. These restart the ring at its longest edge and
 * fold recognised segment runs into bulged arc vertices using BulgeFromCurve. FindBroundaries sits
 * on top: it reads the selected curves in a transaction, keeps square-shaped contours and reports
 * or marks what it found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.BaseObjects;
using lorlaVik.AutoCad.Debug;
using lorlaVik.AutoCad.ObjectExtents;
namespace lorlaVik.NTS

{
    public static class NTSExtensions
    {
        /// <summary>
        /// Collects the ids of curves that lie on a square-shaped contour. When none match, it
        /// marks the square outlines instead, or failing that every contour.
        /// </summary>
        public static void FindBroundaries(this List<ObjectId> ids)
        {
            melteTix lsw1 = new melteTix("DrawRegions", true);
            List<ObjectId> matchids = new List<ObjectId>();
            List<Curve> recs = new List<Curve>();
            List<Polyline> plns = new List<Polyline>();
            using (Transaction tr = Curs.Start())
            {
                List<Curve> curves = ids.ToDBS<Curve>(tr);
                List<Line> ls = curves.Explode<Curve, Line>();
                lsw1.StopPeriod("Cloned", 0);
                plns = ls.FindContours(5);
                foreach (Polyline del in plns)
                {
                    Boundary bdr = new Boundary(del);
                    if (bdr.IsSquare())
                    {
                        recs.Add(bdr.Curve);
                        // CanIntersectsWith is checked before IsLieOn. Each square contour is
                        // tested against the full curve list.
                        var res = curves.Where(x => x.CanIntersectsWith(del) && x.IsLieOn(del))
                              .Select(y => y.ObjectId).ToList();
                        matchids.AddIfs(res);
                    }
                }

                tr.Commit();
            }
            ("FindContours result: matchids=" + matchids.Count +
                " pls=" + plns.Count + " recs=" + recs.Count).Princ();

            // Only one outcome runs: matched ids come before square outlines, which come before
            // all contours.
            if (matchids.Any())
                matchids.SetImpiled(false);
            else if (recs.Any())
                recs.Markup();
            else
            {
                "No rectangle found. Please check the drawing.".Princ();
                plns.Markup();
            }

            lsw1.EndJob();
        }
        /// <summary>
        /// Returns one polyline per polygon left after CombineToPolygon, built from its exterior
        /// ring only, so holes are dropped. The list comes back empty when fewer than three
        /// segments survive LineToGeometry, since fewer than three straight segments cannot enclose
        /// an area.
        /// </summary>
        public static List<Polyline> FindContours<T>(this List<T> inputdbs, int smooth = 5, bool clone = false, bool extend = false, bool breakit = false, bool explode = false, bool toline = false) where T : Curve
        {
            List<Polyline> plines = new List<Polyline>();
            // Timing output appears only for inputs of more than 1000 curves. Otherwise the
            // null-conditional calls make every checkpoint a no-op.
            lhProgressMeter lms = inputdbs.Count > 1000 ? new lhProgressMeter("CurveToRegion", 7) : null;
            List<Geometry> lstLine = inputdbs.LineToGeometry(smooth, clone, extend, breakit, explode, toline);
            lms?.StopPeriod("LineToGeometry", 5);
            if (lstLine.Count >= 3)
            {
                var b = new NetTopologySuite.Operation.Polygonize.Polygonizer();
                b.Add(lstLine);
                lms?.StopPeriod("Adding lstLine", 5);
                // Only items that are Polygon instances with the type name "Polygon" go on to be
                // combined.
                var polys = b.GetPolygons().Where(x => x is Polygon polygon && polygon.GeometryType == "Polygon")
                  .Cast<Polygon>().ToList();
                lms?.StopPeriod("GetPolygons", 5);

                foreach (Polygon unoin in polys.CombineToPolygon())
                {
                    Polyline plin = unoin.ExteriorRing.LineStringToPolyline();
                    if (plin != null)
                        plines.Add(plin);
                }

                lms?.StopPeriod("LineStringToPolyline", 5);
            }

            lms?.EndJob("Eding Count=" + plines.Count);
            return plines;
        }
        /// <summary>
        /// Same pipeline as FindContours, but with a default rounding of 10 and no combining step:
        /// every polygon found is returned on its own, again without holes.
        /// </summary>
        public static List<Polyline> TraceBoundarySimple(this List<Curve> inputdbs, int smooth = 10, bool clone = false, bool extend = false, bool breakit = false, bool explode = false, bool toline = false)
        {
            List<Polyline> plines = new List<Polyline>();
            lhProgressMeter lms = inputdbs.Count > 1000 ? new lhProgressMeter("CurveToRegion", 7) : null;
            List<Geometry> lstLine = inputdbs.LineToGeometry(smooth, clone, extend, breakit, explode, toline);
            lms?.StopPeriod("LineToGeometry", 5);
            if (lstLine.Count >= 3)
            {
                var b = new NetTopologySuite.Operation.Polygonize.Polygonizer();
                b.Add(lstLine);
                lms?.StopPeriod("Adding lstLine", 5);
                var pols = b.GetPolygons();
                lms?.StopPeriod("GetPolygons", 5);
                // Sorted by centroid X ascending, then Y descending, so outlines come out left to
                // right and, at equal X, top to bottom.
                foreach (Geometry pol in pols.OrderBy(x => x.Centroid.X).ThenBy(x => -x.Centroid.Y))
                {
                    if (pol is Polygon polygon && polygon.GeometryType == "Polygon")
                    {
                        Polyline plin = polygon.ExteriorRing
                            .LineStringToPolyline();
                        if (plin != null)
                            plines.Add(plin);
                    }
                }
                lms?.StopPeriod("LineStringToPolyline", 5);
            }
            lms?.EndJob("Eding Count=" + plines.Count);
            return plines;
        }
        /// <summary>
        /// Rebuilds the ring as 2D points with Z = 0, dropping any point equal to its predecessor.
        /// It records ind, the start index of the longest segment.
        /// </summary>
        private static Polyline LineStringToPolyline(this LineString lstr)
        {
            Point3dCollection pts = new Point3dCollection();
            var coords = lstr.Coordinates;
            int ind = 0;
            double dmax = 0;
            for (int i = 0; i < coords.Length; i++)
            {
                Point3d pt = new Point3d(coords[i].X, coords[i].Y, 0);
                if (pts.Count > 0)
                {
                    if (pt.DistanceTo(pts.Last(1)) == 0)
                        continue;
                    if (pt.DistanceTo(pts.Last(1)) > dmax)
                    {
                        dmax = pt.DistanceTo(pts.Last(1));
                        ind = pts.Count - 1;
                    }
                }
                pts.Add(pt);
            }
            Point3dCollection ptsd = new Point3dCollection();
            // Copies ind up to the next-to-last point, leaving out the ring's closing duplicate,
            // then wraps through 0..ind. For A,B,C,D,A with longest edge C to D, ind = 2 and the
            // result is C,D,A,B,C, closed again at C.
            for (int i = ind; i < pts.Count - 1; i++)
                ptsd.Add(pts[i]);
            for (int i = 0; i <= ind; i++)
                ptsd.Add(pts[i]);
            return ptsd.LineStringToPolyline();
        }
        /// <summary>
        /// Emits a straight vertex per point, except where a run looks like a sampled arc. Such a
        /// run has three opening segments of lengths d, d/2, d and, further on, three closing
        /// segments d, d/2, d, each within 0.1% of d; for d = 2 the opening lengths are 2, 1, 2.
        /// The run becomes its first point carrying a bulge plus its last point.
        /// </summary>
        public static Polyline LineStringToPolyline(this Point3dCollection pts)
        {
            Polyline ply = new Polyline();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                // Arc detection needs more than seven points after i. Points nearer the end are
                // always emitted straight.
                if (i < pts.Count - 7)
                {
                    double dist = pts[i].DistanceTo(pts[i + 1]);
                    // A near-zero first segment drops point i altogether, not just the arc test.
                    if (dist < 1e-10)
                        continue;
                    if (Math.Abs(dist - 2 * pts.Dist(i + 1, i + 2)) < 0.001 * dist
                        && Math.Abs(dist - pts.Dist(i + 3, i + 2)) < 0.001 * dist)
                    {
                        bool found = false;
                        int ks = i + 4;
                        for (; ks < pts.Count - 3; ks++)
                        {
                            if (Math.Abs(dist - pts.Dist(ks, ks + 1)) < 0.001 * dist
                                && Math.Abs(dist - 2 * pts.Dist(ks + 2, ks + 1)) < 0.001 * dist
                                && Math.Abs(dist - pts.Dist(ks + 2, ks + 3)) < 0.001 * dist)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            CircularArc3d arc3d = new CircularArc3d(pts[i],
                                pts[(int)(0.5 * (i + ks + 3))], pts[ks + 3]);
                            double bulge = BulgeFromCurve(arc3d, Coords.IsClockwise(new Point3dCollection { pts[i], pts[(int)(0.5 * (i + ks + 3))], pts[ks + 3] }));
                            ply.AddVertexAt(ply.NumberOfVertices, pts[i].To2d(), bulge, 0, 0);
                            ply.AddVertexAt(ply.NumberOfVertices, pts[ks + 3].To2d(), 0, 0, 0);
                            // With the loop's i++, scanning resumes at the run's last point, ks +
                            // 3.
                            i = ks + 2;
                            continue;
                        }
                    }
                }

                ply.AddVertexAt(ply.NumberOfVertices, pts[i].To2d(), 0, 0, 0);
            }

            // The loop stops one short, so the last point is always appended here as a straight
            // vertex.
            ply.AddVertexAt(ply.NumberOfVertices, pts.Last(1).To2d(), 0, 0, 0);
            return ply;
        }
        /// <summary>
        /// Produces one two-point NTS LineString per distinct segment, dropping Z. Cloning and
        /// exploding are optional first steps, and BreakInSets runs only when breakit and extend
        /// are both set.
        /// </summary>
        private static List<Geometry> LineToGeometry<T>(this List<T> _dbs, int smooth, bool clone = false, bool extend = false, bool breakit = false, bool explode = false, bool toline = false) where T : Curve
        {
            List<Geometry> lstLine = new List<Geometry>();
            lhProgressMeter lms = _dbs.Count > 1000 ? new lhProgressMeter("LineToGeometry Count=" + _dbs.Count, 7)
                : null;
            List<T> dbs = _dbs;
            if (clone)
            {
                dbs = dbs.Clone();
                lms?.StopPeriod("Clone Count=" + dbs.Count, 5);
            }
            if (explode)
            {
                dbs = dbs.Explode();
                lms?.StopPeriod("Exploded Count=" + dbs.Count, 5);
            }
            if (breakit && extend)
            {
                dbs = dbs.BreakInSets();
                lms?.StopPeriod("BreakInSets Count=" + dbs.Count, 5);
            }
            var pts = new List<List<Point3d>>();
            if (toline)
                pts = dbs.ExplodeToLines().Select(x => x.ToList()).ToList();

            else
                pts = dbs.Select(x => new List<Point3d> { x.StartPoint, x.EndPoint }).ToList();
            lms?.StopPeriod("ExplodeToLines Count=" + pts.Count, 5);
            var ptList = new List<List<Point3d>>();
            // Tolerance is 10^-smooth, so smooth = 5 gives 0.00001.
            double min2 = Math.Pow(.1, smooth);
            foreach (var pt in pts)
            {
                Point3d p1 = pt[0].Round(smooth);
                Point3d p2 = pt[1].Round(smooth);
                if (p1.DistanceTo(p2) < min2)
                    continue;
                // A segment is dropped when an already kept segment matches it in either direction
                // within the tolerance. Every kept segment is scanned, so the cost grows with the
                // square of the count.
                if (ptList.Any(x => x[0].DistanceTo(p1) + x[1].DistanceTo(p2) < 2 * min2 ||
                                    x[1].DistanceTo(p1) + x[0].DistanceTo(p2) < 2 * min2))
                    continue;
                ptList.Add(new List<Point3d> { p1, p2 });
                LineString lstr = new LineString(new Coordinate[]
                {
                        new Coordinate(p1.X, p1.Y),
                        new Coordinate(p2.X, p2.Y)
                });
                lstLine.Add(lstr);
            }
            lms?.StopPeriod("ExplodeToLines Count=" + lstLine.Count, 5);
            lms?.EndJob("Ending");
            return lstLine;
        }
        /// <summary>
        /// Converts a circular arc into a polyline bulge, the tangent of a quarter of its swept
        /// angle; eight holds 2π. When StartAngle exceeds EndAngle, the start moves back a full
        /// turn so the sweep is positive: start 3π/2 and end π/2 give a sweep of π and a bulge of
        /// tan(π/4) = 1. A clockwise arc gets the negated value.
        /// </summary>
        public static double BulgeFromCurve(CircularArc3d a, bool clockwise)
        {
            double result = 0.0;
            double eight = 8.0 * Math.Atan(1.0);
            double th1;
            if (a.StartAngle > a.EndAngle) th1 = a.StartAngle - eight;
            else th1 = a.StartAngle;
            result = Math.Tan((a.EndAngle - th1) / 4.0);
            if (clockwise) result = -result;
            return result;
        }
    }
}
