/*
 * Turns a set of drawing curves into closed planar regions. The curves are exploded into short
 * straight segments, their endpoints are snapped together and duplicate segments are dropped.
 * NetTopologySuite's Polygonizer then builds polygons from that line network, and each polygon's
 * rings are turned back into ZwCAD polylines. Arcs survive the round trip because ExplodeToLines
 * cuts each arc with a short-long marker pattern at both ends, which LineStringToPolyline
 * recognizes and replaces with a single bulged vertex. CurveToRegion returns one collection per
 * polygon and fills caller-supplied centroid and area lists in the same order, while the
 * CurveToPolygonizer family keeps only the exterior polylines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using lorlaVik.AutoCad.ObjectExtents;

using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Algorithm;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.OverlayNG;
using NG = NetTopologySuite.Operation;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;

/**************
 * Chuyển polyline đa tầng thành polygon của quy hoạch
 *************/

using lorlaVik.AutoCad.Debug;
using NetTopologySuite.Geometries.Prepared;

namespace lorlaVik.AutoCad {
    /// <summary>
    /// Static helpers with no shared state; every result travels through return values, the ref
    /// list or the point collection passed in.
    /// </summary>
    public static class Topos {
        
        /// <summary>
        /// Chuyển các đường cong thành các vùng khép kín
        /// </summary>
        /// <param name="inputdbs"></param>
        /// <param name="smooth"></param>
        /// <returns></returns>
        public static List<DBObjectCollection> CurveToRegion(this DBObjectCollection inputdbs, int smooth = 10) {
            // Centroids and areas go into throwaway lists, so callers of this overload only
            // receive the region collections.
            var pts = new Point3dCollection();
            var ds = new List<double>();
            return CurveToRegion(inputdbs, pts, ref ds, smooth);
        }
        public static List<DBObjectCollection> CurveToRegion(DBObjectCollection inputdbs, Point3dCollection centerpts, int smooth = 10) {
            // Areas are discarded; only centroids come back through centerpts.
            var ds = new List<double>();
            return CurveToRegion(inputdbs, centerpts, ref ds, smooth);
        }
        /// <summary>
        /// centerpts and ds are appended to, not cleared, with one entry per returned collection,
        /// so when both start empty index k of dbss, centerpts and ds describes the same polygon.
        /// smooth is the number of decimals that segment endpoints are rounded to before
        /// polygonizing.
        /// </summary>
        public static List<DBObjectCollection> CurveToRegion(DBObjectCollection inputdbs, Point3dCollection centerpts, ref List<double> ds, int smooth) {
            var dbss = new List<DBObjectCollection>();
            var lstLine = inputdbs.LineToGeometry(smooth);
            var entities = new List<Entity>();
            var cutEdges = new List<Point3d>();
            var lstBound = new List<Point3d>();
            // Read from the registry on each call with true passed as the default; it only
            // switches the diagnostic markups below.
            var TraceMarkups = Regs.Get("MIVELIA\\LTARC\\", "TraceMarkups", true, RegTFType.YesNo);
            // Fewer than three segments cannot enclose an area, so such input returns an empty
            // list.
            if (lstLine.Count >= 3) {
                // With false the polygonizer returns every polygon it builds, not only a polygonal
                // subset, so adjacent faces all come back.
                var plygr = new Polygonizer(false);
                plygr.Add(lstLine);
                var geoms = plygr.GetPolygons();
                foreach (var geom in geoms) {
                    var dbs = new DBObjectCollection();
                    Polygon polygon = geom as Polygon;
                    if (polygon != null && polygon.GeometryType.Any("Polygon")) {
                        var exr = polygon.ExteriorRing;
                        var irs = polygon.InteriorRings;
                        // lstBound collects every ring vertex so that dangle points lying on a
                        // found boundary can be left out of the markups.
                        lstBound.Add(exr.Coordinates.ToPoint3ds());
                        var pl = LineStringToPolyline(exr);
                        if (pl != null) {
                            dbs.Add(pl);
                            foreach (var ir in irs) {
                                var pl1 = LineStringToPolyline(ir);
                                if (pl1 != null) dbs.Add(pl1);
                                lstBound.Add(ir.Coordinates.ToPoint3ds());
                            }
                            // The centroid comes from the NTS polygon, holes included, and is
                            // flattened to Z = 0.
                            var mPoint = new Point3d(polygon.Centroid.X, polygon.Centroid.Y, 0.0);
                            centerpts.Add(mPoint);
                            ds.Add(polygon.Area);
                            dbss.Add(dbs);
                        }
                    }
                }
                if (TraceMarkups) {
                    // Cut edges are connected at both ends yet belong to no ring; each is drawn as
                    // a straight Line from its first to its last coordinate.
                    foreach (var item in plygr.GetCutEdges()) {
                        if (item.OgcGeometryType == OgcGeometryType.LineString) {
                            var lstr = (LineString)item;

                            EDs.Princ(TraceBoundary.Defs.T("Đường giao cắt, chồng nhau: ", "Crossing / overlapping line: ") + lstr.ToText());
                            entities.Add(new Line(lstr.Coordinates.FirstOrDefault().ToPoint3d(), lstr.Coordinates.LastOrDefault().ToPoint3d()));
                        }
                    }
                    // Dangles have a free end; only their points farther than 0.001 from every
                    // ring vertex are marked, so joints on a boundary are not flagged.
                    foreach (var item in plygr.GetDangles()) {
                        if (item.OgcGeometryType == OgcGeometryType.LineString) {
                            var lstr = (LineString)item;
                            EDs.Princ(TraceBoundary.Defs.T("Đường treo: ", "Dangling line: ") + string.Join(" ", lstr.Coordinates.Select(x => x.X.ToString() + "," + x.Y.ToString())));
                            var pts_ = lstr.Coordinates.ToPoint3ds();
                            foreach (var pt in pts_) {
                                if (!lstBound.Contains(pt, 0.001)) cutEdges.Add(pt);
                            }
                        }
                    }

                    cutEdges.Markup(0.01);
                    entities.Markup();
                }
            }
            return dbss;
        }

        /// <summary>
        /// Variant of CurveToRegion that sorts polygons by centroid. It always prints cut edges and
        /// dangles to the command line but draws no markups and does not fill a boundary list. When
        /// more than 1000 objects are given, it also times each stage with a progress meter.
        /// </summary>
        public static List<DBObjectCollection> CurveToRegion33(DBObjectCollection inputdbs,
                                        Point3dCollection centerpts, ref List<double> ds, int smooth) {
            var dbss = new List<DBObjectCollection>();
            var PM = inputdbs.Count > 1000 ? new lhProgressMeter("CurveToRegion", 7, true) : null;
            var lstLine = inputdbs.LineToGeometry(smooth);
            if (PM != null) PM.StopPeriod("LineToGeometry", 5);
            if (lstLine.Count >= 3) {
                var plygr = new Polygonizer(false);
                plygr.Add(lstLine);
                if (PM != null) PM.StopPeriod("Adding lstLine", 5);
                var geoms = plygr.GetPolygons();
                if (PM != null) PM.StopPeriod("GetPolygons", 5);
                // Sorting is by X ascending, then Y descending: centroids (5,2), (5,8), (1,0) come
                // out as (1,0), (5,8), (5,2).
                var geoms1 = from geom in geoms
                             orderby geom.Centroid.X, -geom.Centroid.Y
                             select geom;
                foreach (var geom in geoms1) {
                    var dbs = new DBObjectCollection();
                    Polygon polygon = geom as Polygon;
                    if (polygon != null && polygon.GeometryType == "Polygon") {
                        var exr = polygon.ExteriorRing;
                        var irs = polygon.InteriorRings;
                        var pl = LineStringToPolyline(exr);
                        if (pl != null) {
                            dbs.Add(pl);
                            foreach (var ir in irs) {
                                var pl1 = LineStringToPolyline(ir);
                                if (pl1 != null) dbs.Add(pl1);
                            }
                            var mPoint = new Point3d(polygon.Centroid.X, polygon.Centroid.Y, 0.0);

                            centerpts.Add(mPoint);
                            ds.Add(polygon.Area);
                            dbss.Add(dbs);
                        }
                    }
                }
                if (PM != null) PM.StopPeriod("LineStringToPolyline", 5);
                foreach (var item in plygr.GetCutEdges()) {
                    if (item.OgcGeometryType == OgcGeometryType.LineString) {
                        var lstr = (LineString)item;
                        EDs.Princ(TraceBoundary.Defs.T("Đường giao cắt, chồng nhau: ", "Crossing / overlapping line: ") + lstr.ToText());
                    }
                }
                foreach (var item in plygr.GetDangles()) {
                    if (item.OgcGeometryType == OgcGeometryType.LineString) {
                        var lstr = (LineString)item;
                        EDs.Princ(TraceBoundary.Defs.T("Đường treo: ", "Dangling line: ") + string.Join(" ", lstr.Coordinates.Select(x => x.X.ToString() + "," + x.Y.ToString())));
                    }
                }
                if (PM != null) PM.StopPeriod("Reporting", 5);
            }
            if (PM != null) PM.EndJob("Eding Count=" + dbss.Count.ToString());

            return dbss;
        }

        /// <summary>
        /// Add list of LineString that were build from Autocad lineobject.
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="smooth"></param>
        /// <returns></returns>
        private static List<Geometry> LineToGeometry(this DBObjectCollection dbs, int smooth) {
            TraceBoundary.Defs.Vie();
            var lstLine = new List<Geometry>();
            var pm = dbs.Count > 1000 ? new lhProgressMeter("LineToGeometry Count=" + dbs.Count.ToString(), 7, true) : null;

            // Explodes a clone of the input, then splits the pieces with BreakInSets using the
            // registry distance tolerance below.
            var exploded = dbs.Clone().Explode();
            if (pm != null) pm.StopPeriod("Exploded Count=" + exploded.Count.ToString(), 5);

            // Registry value with 0.01 passed as the fallback.
            var distTol = Regs.Get("MIVELIA\\SYVAREX\\", "TBDistance", 0.01, RegTFType.YesNo);
            var polyDBS = exploded.BreakInSets(distTol);
            if (pm != null) pm.StopPeriod("BreakInSets Count=" + polyDBS.Count.ToString(), 5);

            // Each entry is a two-point segment; arcs carry the marker layout written by
            // ExplodeToLines.
            var ptss = polyDBS.ExplodeToLines();
            if (pm != null) pm.StopPeriod("ExplodeToLines Count=" + ptss.Count.ToString(), 5);

            var nPtss = new List<Point3dCollection>();
            var nPts = new List<Point3d>();
            // pw is the rounding step for smooth decimals. With smooth = 10, pw = 1e-10, so an
            // endpoint snaps to an earlier node within 1000 * pw = 1e-7, and two segments count as
            // the same when their endpoint distances sum below 1e-10.
            var pw = Math.Pow(0.1, smooth);
            foreach (var ptsn in ptss) {
                var n0 = ptsn[0].Round(smooth);
                // Snapping takes the first stored node in range, not the nearest, and the scan is
                // linear, so the work grows with segments times distinct nodes.
                foreach (var item in nPts) {
                    if (item.DistanceTo(n0) < 1000 * pw) {
                        n0 = item;
                        break;
                    }
                }
                var n1 = ptsn[1].Round(smooth);
                foreach (var item in nPts) {
                    if (item.DistanceTo(n1) < 1000 * pw) {
                        n1 = item;
                        break;
                    }
                }
                if (!nPts.Contains(n0)) nPts.Add(n0);
                if (!nPts.Contains(n1)) nPts.Add(n1);
                // A segment whose ends snapped to one node has zero length and is dropped, as is a
                // segment already seen in either direction.
                if (n0.DistanceTo(n1) != 0 &&
                    nPtss.Any(x => x[0].DistanceTo(n0) + x[1].DistanceTo(n1) < pw) == false) {
                    nPtss.Add(new Point3dCollection { n0, n1 });

                    //Beacause LineString someime don't follow direction;
                    nPtss.Add(new Point3dCollection { n1, n0 });
                    // Only X and Y are passed to NTS; Z is dropped.
                    var lstr = new LineString(new Coordinate[] { new Coordinate(n0.X, n0.Y), new Coordinate(n1.X, n1.Y) });
                    lstLine.Add(lstr);
                }
            }

            if (pm != null) pm.StopPeriod("ExplodeToLines Count=" + lstLine.Count.ToString(), 5);
            if (pm != null) pm.EndJob("Ending");
            return lstLine;
        }

        /// <summary>
        /// Bulge is tan(sweep / 4). Because 2 * Atan(1) * 4 equals 2π, a start angle past the end
        /// angle is shifted down one turn. Start 3π/2 and end π/2 give a start of -π/2, a sweep of
        /// π and a bulge of tan(π/4) = 1, a semicircle. A quarter arc gives tan(π/8) ≈ 0.414, and
        /// clockwise flips the sign.
        /// </summary>
        public static double BulgeFromCurve(CircularArc3d arc, bool clockwise) {
            double bulge = 0.0;
            double startAngleForBulge;

            if (arc.StartAngle > arc.EndAngle) {
                startAngleForBulge = arc.StartAngle - 2 * Math.Atan(1.0) * 4.0;
            }
            else {
                startAngleForBulge = arc.StartAngle;
            }
            bulge = Math.Tan((arc.EndAngle - startAngleForBulge) / 4.0);
            if (clockwise) bulge = -bulge;

            return bulge;
        }

        /// <summary>
        /// Drops consecutive repeated points, rotates the closed ring so it begins at its longest
        /// edge, and hands it to the point overload. Ring A,B,C,D,A whose longest edge is C→D gives
        /// j = 2 and the order C,D,A,B,C.
        /// </summary>
        private static Polyline LineStringToPolyline(LineString lstr) {
            var pts = new Point3dCollection();
            var pts0 = lstr.Coordinates;
            int j = 0; double ds = 0.0;
            for (int i = 0; i < pts0.Length; i++) {
                var pt = new Point3d(pts0[i].X, pts0[i].Y, 0);
                if (pts.Count > 0) {
                    if (pt.DistanceTo(pts.Last(1)) == 0) continue;
                    else {
                        if (pt.DistanceTo(pts.Last(1)) > ds) {
                            ds = pt.DistanceTo(pts.Last(1));
                            // j is the index of the start point of the longest edge seen so far.
                            j = pts.Count - 1;
                        }
                    }
                }
                pts.Add(pt);
            }
            var ptss = new Point3dCollection();
            // The ring's closing point, a repeat of the first, is skipped here, and the ring is
            // closed again by ending the second loop at pts[j].
            for (int i = j; i < pts.Count - 1; i++) {
                ptss.Add(pts[i]);
            }
            for (int i = 0; i <= j; i++) {
                ptss.Add(pts[i]);
            }
            return LineStringToPolyline(ptss);
        }

        /// <summary>
        /// Builds the polyline vertex by vertex. A run that starts with edges d, d/2, d and later
        /// shows d, d/2, d again, each within 0.1% of d, is replaced by one bulged vertex. This is
        /// the marker layout ExplodeToLines writes for an arc, and because it is symmetric it is
        /// found whichever way the ring runs.
        /// </summary>
        public static Polyline LineStringToPolyline(Point3dCollection pts) {
            var plObject = new Polyline();
            for (int i = 0; i < pts.Count - 1; i++) {
                // The arc test needs at least seven points after i, enough room for both marker
                // groups.
                if (i < (pts.Count - 7)) {
                    var d = pts[i].DistanceTo(pts[i + 1]);
                    if (d < 1e-10) continue;
                    if (Math.Abs(d - 2 * pts.Dist(i + 1, i + 2)) < 0.001 * d &&
                        Math.Abs(d - pts.Dist(i + 3, i + 2)) < 0.001 * d) {
                        var j = i + 4;
                        var finding = false;
                        // Searches forward for the closing marker group, whose middle edge is the
                        // half-length one.
                        for (; j < pts.Count - 3; j++) {
                            if (Math.Abs(d - pts.Dist(j, j + 1)) < 0.001 * d &&
                                Math.Abs(d - 2 * pts.Dist(j + 2, j + 1)) < 0.001 * d &&
                                Math.Abs(d - pts.Dist(j + 2, j + 3)) < 0.001 * d) {
                                finding = true;
                                break;
                            }
                        }
                        if (finding) {
                            // The middle point is halfway in index between pts[i] and pts[j + 3].
                            // For an arc exploded into 15 points (i = 0, j = 11), that is index 7,
                            // the point at half the arc length.
                            var arc = new CircularArc3d(pts[i], pts[(int)(0.5 * (i + j + 3))],
                                         pts[j + 3]);
                            // The bulge sign follows the result of Coords.IsClockwise on the same
                            // three points.
                            var bulge = BulgeFromCurve(arc, Coords.IsClockwise(new Point3dCollection {
                                                                    pts[i], pts[(int)(0.5 * (i + j + 3))],
                                                                    pts[j + 3] }));
                            plObject.AddVertexAt(plObject.NumberOfVertices, pts[i].To2d(),
                                                               bulge, 0, 0);
                            plObject.AddVertexAt(plObject.NumberOfVertices, pts[j + 3].To2d(),
                                                                 0.0, 0, 0);
                            // Setting i = j + 2 makes the loop resume at j + 3, the arc's end
                            // point.
                            i = j + 2;
                            continue;
                        }
                    }
                }
                plObject.AddVertexAt(plObject.NumberOfVertices, pts[i].To2d(), 0.0, 0, 0);
            }
            // The final point is added separately because the loop stops one short of it.
            plObject.AddVertexAt(plObject.NumberOfVertices, pts.Last(1).To2d(), 0.0, 0, 0);
            return plObject;
        }

        /// <summary>
        /// Keeps the first of each group of segments whose rounded ends match in either direction,
        /// using text keys built from the rounded coordinates. Segments that have zero length after
        /// rounding are dropped, and kept segments retain their unrounded points.
        /// </summary>
        public static List<Point3dCollection> PurgePtss(List<Point3dCollection> ptss, int smooth = 7) {
            var nPtss = new List<Point3dCollection>();
            var NVs = new HashSet<string>();
            foreach (var pts in ptss) {
                var start = pts[0].Round(smooth);
                var end = pts[1].Round(smooth);
                if (start.DistanceTo(end) != 0) {
                    var nv = start.X.ToString() + "," + start.Y.ToString() + " " +
                             end.X.ToString() + "," + end.Y.ToString();
                    var nvs = end.X.ToString() + "," + end.Y.ToString() + " " +
                              start.X.ToString() + "," + start.Y.ToString();
                    if (!NVs.Contains(nv) && !NVs.Contains(nvs)) {
                        NVs.Add(nv); NVs.Add(nvs);
                        nPtss.Add(pts);
                    }
                }
            }
            return nPtss;

        }

        /// <summary>
        /// Same purpose with a distance tolerance instead of rounding: each segment is compared
        /// with every kept one in both directions, so cost grows with the square of the count.
        /// </summary>
        public static List<Point3dCollection> PurgePtss(List<Point3dCollection> ptss, double tol) {
            var nPtss = new List<Point3dCollection>();
            foreach (var ps in ptss) {
                if (
                    nPtss.Any(
                        x =>
                        x.First().DistanceTo(ps.First()) < tol && x.Last(1).DistanceTo(ps.Last(1)) < tol
                        ||
                        x.First().DistanceTo(ps.Last(1)) < tol && x.Last(1).DistanceTo(ps.First()) < tol
                        ) == false
                    ) nPtss.Add(ps);
            }
            return nPtss;
        }

        public static List<Point3dCollection> ExplodeToLines<T>(this List<T> dbs) where T : Curve {
            return dbs.ToCollection().ExplodeToLines();
        }

        /// <summary>
        /// Lines become one segment and other curves ten equal parts by length. An arc gets parts
        /// of 0.4s, 0.2s and 0.4s at each end around eight full parts, with s = length / 10. For
        /// length 10 the cuts fall at 0, 0.4, 0.6, 1, 2 … 9, 9.4, 9.6, 10, and the 0.2s edge is
        /// what LineStringToPolyline looks for.
        /// </summary>
        public static List<Point3dCollection> ExplodeToLines(this DBObjectCollection dbs) {
            int NSegs = 10;

            var ptss = new List<Point3dCollection>();
            foreach (var item in dbs.Explode()) {
                Curve crv = item as Curve;
                var Len = crv.Length();
                if (crv != null) {
                    Line line = crv as Line;
                    if (line != null)
                        ptss.Add(new Point3dCollection() { line.StartPoint, line.EndPoint });
                    else {
                        Arc arc = crv as Arc;
                        if (arc != null) {
                            var s = arc.Length / NSegs;
                            ptss.Add(new Point3dCollection() { arc.StartPoint, arc.GetPointAtDist(0.4 * s) });
                            ptss.Add(new Point3dCollection() { arc.GetPointAtDist(0.4 * s), arc.GetPointAtDist(0.6 * s) });
                            ptss.Add(new Point3dCollection() { arc.GetPointAtDist(0.6 * s), arc.GetPointAtDist(s) });
                            for (int i = 1; i < NSegs - 1; i++) {
                                ptss.Add(new Point3dCollection { crv.GetPointAtDist(i * Len / NSegs),
                                                             crv.GetPointAtDist((i + 1) * Len / NSegs) });
                            }
                            ptss.Add(new Point3dCollection() { crv.GetPointAtDist((NSegs - 1) * Len / NSegs),
                                                         arc.GetPointAtDist((NSegs - 1) * Len / NSegs + 0.4 * s) });
                            ptss.Add(new Point3dCollection() { crv.GetPointAtDist((NSegs - 1) * Len / NSegs + 0.4 * s),
                                                         arc.GetPointAtDist((NSegs - 1) * Len / NSegs + 0.6 * s) });
                            ptss.Add(new Point3dCollection() { arc.GetPointAtDist((NSegs - 1) * Len / NSegs + 0.6 * s),
                                                         arc.EndPoint });
                        }
                        else {
                            for (int i = 0; i < NSegs; i++) {
                                ptss.Add(new Point3dCollection { crv.GetPointAtDist(i * Len / NSegs),
                                                             crv.GetPointAtDist((i + 1) * Len / NSegs) });
                            }
                        }
                    }
                }
            }
            return ptss;
        }

        /// <summary>
        /// Chuyển thử polylines khoanh vùng thành polygon của quy hoạch
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="smooth"></param>
        /// <returns></returns>
        public static DBObjectCollection CurveToPolygonizer(this DBObjectCollection dbs, int smooth) {
            // Centroids and areas are gathered and discarded.
            var centerpts = new Point3dCollection();
            var ds = new List<double>();
            return CurveToPolygonizer(dbs, centerpts, ref ds, smooth);
        }

        /// <summary>
        /// Returns the exterior polylines produced by CurveToPolygonizer; centerpts and ds still
        /// receive an entry for every region.
        /// </summary>
        public static List<Polyline> CurveToPolylineList(DBObjectCollection dbs, Point3dCollection centerpts,
                                                         ref List<double> ds, int smooth) {
            var polylines = new List<Polyline>();
            var dbss = CurveToPolygonizer(dbs, centerpts, ref ds, smooth);
            if (dbss.Count > 0) {
                foreach (var item in dbss) {
                    Polyline polyline = item as Polyline;
                    if (polyline != null) {
                        polylines.Add(polyline);
                    }
                }
            }
            return polylines;
        }

        /// <summary>
        /// Polygonizes a single object and returns the first item whose exact type is Polyline, or
        /// null when no region forms. The GetType comparison excludes subclasses.
        /// </summary>
        public static Polyline CurveToPolyline(DBObject db, int smooth) {
            var centerpts = new Point3dCollection();
            var ds = new List<double>();
            Polyline polyline = null;
            var dbss = CurveToPolygonizer(new DBObjectCollection() { db }, centerpts, ref ds, smooth);
            if (dbss.Count > 0) {
                foreach (var item in dbss) {
                    if (typeof(Polyline) == item.GetType()) {
                        polyline = item as Polyline;
                        break;
                    }
                }
            }
            return polyline;
        }

        /// <summary>
        /// Keeps only item[0] of each region, its exterior polyline, and drops the holes. Every
        /// region from CurveToRegion holds at least that polyline, so the result stays
        /// index-aligned with centerpts and ds.
        /// </summary>
        public static DBObjectCollection CurveToPolygonizer(DBObjectCollection dbs, Point3dCollection centerpts,
                                                            ref List<double> ds, int smooth) {
            var dbss = new DBObjectCollection();
            var lstLine = CurveToRegion(dbs, centerpts, ref ds, smooth);
            foreach (var item in lstLine) {
                if (item.Count > 0) {
                    dbss.Add(item[0]);
                }
            }
            return dbss;
        }
    }
}
