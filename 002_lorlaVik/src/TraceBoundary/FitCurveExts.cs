/*
 * Turns a picked curve into a chain of lines and arcs. FitCurve(debug_only, id) samples the curve
 * into points and reads a tolerance from the registry. It orders the points counterclockwise and,
 * for a closed shape, rotates the start onto a long gap, a corner or an arc boundary, then passes
 * the points to the FitCurve extension. That extension emits a line at sharp turns or long gaps;
 * elsewhere it grows an arc while a running-average radius keeps every point and chord midpoint
 * within tolerance of the circle. GetCircleArc3d, GetCircleCenters, CenterX/CenterY and
 * GetNearArc3d build each candidate circle and arc, and IsProper/IsProperAndMidPoints test the
 * fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVik;
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.Debug;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace TraceBoundary
{
    /// <summary>
    /// Extension helpers for fitting lines and arcs to sampled points; every threshold is scaled by
    /// the tolerance the caller passes in.
    /// </summary>
    static class FitCurveExts
    {

        /// <summary>
        /// Returns the ids of the entities written to the drawing, or an empty list when nothing is
        /// picked, the entity is not a usable curve, sampling yields fewer than 4 points, or
        /// fitting produces nothing.
        /// </summary>
        public static List<ObjectId> FitCurve(bool debug_only, ObjectId id)
        {
            var ids = new List<ObjectId>();
            if (id.IsNull) id = lorlaVik.AutoCad.Selects.GetEntity(Curs.Editor, "", "");
            if (id.IsNull) return ids;
            // The tolerance defaults to 0.8; with it, a "long" segment is over 40 units,
            // duplicates merge within 0.08 and polyline joins use 0.16.
            var do_lech_max = lorlaVik.Regs.Get("MIVELIA\\LTARC\\", "DoLechMax", 0.8);
            // A stored value of zero or less becomes 1e-5, so the later multiples of the tolerance
            // never collapse to zero.
            do_lech_max = do_lech_max < 1e-10 ? 1e-5 : do_lech_max;
            var cur1 = id.Clone() as Curve;
            // A non-curve entity casts to null; curves without bounds or shorter than 0.001 are
            // also rejected.
            if (cur1 == null || cur1.Bounds.HasValue == false || cur1.Length() < 0.001) return ids;
            // Splines are converted to polylines before length and division are taken.
            if (cur1 is Spline)
                cur1 = ((Spline)cur1).ToPolyline();
            var curl = cur1.Length();
            // The step is one thousandth of the length, e.g. a 200-unit curve is sampled about
            // every 0.2 units.
            var pts = cur1.DividePts(0.001 * curl, 5);
            if (pts.Count < 4) return ids;
            // Closedness is taken from the raw division, before duplicate points are merged.
            var lp = pts.Last(1).Dist2d(pts[0]) < 0.00001;
            pts = pts.RemoveDuplicate(0.1 * do_lech_max);
            // Reversing clockwise lists makes every traced shape run the same way through the
            // fitting loop.
            if (pts.IsClockwise()) pts = pts.Reverse();
            var lns = new List<Line>();
            var arc = new List<Arc>();
            if (lp)
            {
                // The first point is appended again so the loop closes on itself while the start
                // index is searched.
                pts.Add(pts[0]);
                Regs.Get("MIVELIA\\LTARC\\", "Line_First", true);
                var n_beg = 0;
                var found = false;

                // First choice of start: the point right after the first segment longer than 50
                // times the tolerance.
                for (int i = 0; i < pts.Count - 3; i++)
                    if (pts[i + 1].Dist2d(pts[i]) > 50 * do_lech_max) // 50
                    {
                        n_beg = i + 1;
                        break;
                    }
                // With no such gap, the scan looks for a shorter gap, a corner, or the end of the
                // first arc run, using the same growth test as the fitting extension.
                if (n_beg == 0)
                {
                    for (int i = 0; i < pts.Count - 3; i++)
                    {
                        if (pts[i + 1].Dist2d(pts[i]) > 20 * do_lech_max) // 20
                        {
                            n_beg = i + 1;
                            break;
                        }
                        // A middle point within half a tolerance of its chord only marks a
                        // candidate start; the scan continues without breaking.
                        if (pts[i + 1].DistanceTo(pts[i], pts[i + 2]) < 0.5 * do_lech_max)
                        {
                            n_beg = i + 2;
                        }
                        // A turn more than 0.15π (27°) away from straight is a corner, so the
                        // start moves onto the corner point.
                        if (!Coords.InternalAngle(pts[i], pts[i + 1], pts[i + 2]).Eq(Math.PI, 0.15 * Math.PI))
                        {
                            n_beg = i + 1;
                            break;
                        }
                        var old_Radius = new CircularArc3d(pts[i], pts[i + 1], pts[i + 2]).Radius;
                        var check = new List<Point3d> { pts[i], pts[i + 1], pts[i + 2] };
                        for (int i1 = i + 3; i1 < pts.Count; i1++)
                        {
                            check.Add(pts[i1]);
                            var Radius = new CircularArc3d(pts[i], pts[i1 - 1], pts[i1]).Radius;
                            // Running mean of triple radii: radii 10, then 12, give nR 11; a
                            // further 14 gives (11·2+14)/3 = 12.
                            var nR = (old_Radius * (i1 + 1 - (i + 3)) + Radius) / (i1 + 2 - (i + 3));
                            var nCir = GetCircleArc3d(pts[i], pts[i1], pts[(int)(0.5 * (i1 - 1 + i))], nR);
                            var lp2 = IsProperAndMidPoints(check, nCir.Center, nCir.Radius, do_lech_max) && Coords.InternalAngle(pts[i1 - 2], pts[i1 - 1], pts[i1]).Eq(Math.PI, 0.1 * Math.PI / 2);
                            if (i1 == pts.Count - 1 || lp2 == false)
                            {
                                nCir = GetCircleArc3d(pts[i], pts[i1 - 1], pts[(int)(0.5 * (i1 - 1 + i))], old_Radius);
                                // When the arc fails on its first extension, the index is advanced
                                // and a candidate start is set, but found stays false so scanning
                                // goes on.
                                if (i1 == i + 3 && !IsProper(new List<Point3d> { pts[i].MidPointTo(pts[i + 1]), pts[i + 1].MidPointTo(pts[i + 2]) }, nCir.Center, nCir.Radius, do_lech_max))
                                {
                                    i++;
                                    n_beg = i + 2;
                                    break;
                                }
                                // A successful arc run ends at pts[i1-1], which becomes the start
                                // index; found stops the outer scan at the check below.
                                i = i1 - 2;
                                n_beg = i1 - 1;
                                found = true;
                                break;
                            }
                            old_Radius = nR;
                        }
                        if (n_beg > 0 & found == true) break;
                    }
                }

                // The appended closing point makes this true for a closed loop, so the rotation
                // below only runs when a start index was found.
                var isClosedSpline = pts.Last(1).Dist2d(pts.First()) < 0.001 * do_lech_max;
                if (n_beg > 0 & isClosedSpline)
                {
                    pts.RemoveAt(pts.Count - 1);
                    // The trailing closing point is dropped and the list is rotated to begin at
                    // n_beg; Union also discards any point already present in the first part.
                    pts = pts.ToList().Skip(n_beg).Union(pts.ToList().Take(n_beg)).ToCollection();
                    // The rotated loop is closed again by repeating its new first point.
                    if (isClosedSpline) pts.Add(pts[0]);
                    if (debug_only)
                    {
                        // In debug mode the new start and end are marked on screen; both positions
                        // are always printed to the command line.
                        pts[0].Markup(0.02);
                        pts.Last(1).Markup(0.02);
                    }
                    EDs.Princ("Start at: PTS[0]=" + pts[0].ToXY());
                    EDs.Princ("End at: PTS[0]=" + pts.Last(1).ToXY());
                }
            }
            lns = new List<Line>();
            arc = new List<Arc>();
            // Fitting fills arc and lns through the ref parameters; the returned list is not used
            // here.
            pts.FitCurve(ref arc, ref lns, do_lech_max);

            if (arc.Count == 0 && lns.Count == 0) return new List<ObjectId>();

            // Debug mode writes arcs and lines as separate entities; otherwise they are joined
            // into polylines within 0.2 times the tolerance.
            if (debug_only)
            {
                ids.Add(arc.ToDatabase());
                ids.Add(lns.ToDatabase());
            }
            else
            {
                var dbs = arc.ToCollection();
                dbs.Add(lns);
                var lins = dbs.TryCombine(false, 0.2 * do_lech_max);
                foreach (var k in lins)
                {
                    // A combined polyline whose ends lie within min(0.001, 0.01·tolerance) of each
                    // other is marked closed.
                    if (k is Polyline p && p.StartPoint.Dist2d(p.EndPoint) < Math.Min(0.001, 0.01 * do_lech_max))
                        p.Closed = true;
                }
                ids = lins.ToDatabase().ToList();
            }
            return ids;
        }

        /// <summary>
        /// Walks the points once, appending lines to lns and arcs to arcs and returning arcs; crv
        /// keeps every piece in order so the last one's end can be bridged to the final point.
        /// </summary>
        public static List<Arc> FitCurve(this Point3dCollection pts, ref List<Arc> arcs, ref List<Line> lns, double do_lech_max)
        {
            var crv = new List<Curve>();
            for (int i = 0; i < pts.Count - 2; i++)
            {
                // A corner at pts[i+1] or a segment over 50 tolerances becomes a single straight
                // line tagged with its index in Xdata.
                if (!Coords.InternalAngle(pts[i], pts[i + 1], pts[i + 2]).Eq(Math.PI, 0.15 * Math.PI) || pts[i].Dist2d(pts[i + 1]) > 50 * do_lech_max)
                {
                    lns.Add(new Line(pts[i], pts[i + 1]));
                    lns.Last().ColorIndex = 30;
                    lns.Last().AddXdata("MIVELIA.FitC", "Straight", lns.Count - 1);
                    crv.Add(lns.Last());
                }
                else if (pts[i + 2].Dist2d(pts[i + 1]) > 50 * do_lech_max)
                {
                    // Reached when only the following segment is long: both segments become lines,
                    // and the extra i++ plus the loop's step moves past them.
                    lns.Add(new Line(pts[i], pts[i + 1]));
                    lns.Last().ColorIndex = 30;
                    crv.Add(lns.Last());
                    lns.Add(new Line(pts[i + 1], pts[i + 2]));
                    lns.Last().ColorIndex = 30;
                    crv.Add(lns.Last());
                    i++;


                }
                else
                {
                    // Arc growth starts from the circle through the first three points; check
                    // accumulates every point the arc must cover.
                    var old_Radius = new CircularArc3d(pts[i], pts[i + 1], pts[i + 2]).Radius;
                    var check = new List<Point3d> { pts[i], pts[i + 1], pts[i + 2] };
                    for (int i1 = i + 3; i1 < pts.Count; i1++)
                    {
                        check.Add(pts[i1]);
                        var Radius = new CircularArc3d(pts[i], pts[i1 - 1], pts[i1]).Radius;
                        var nR = (old_Radius * (i1 + 1 - (i + 3)) + Radius) / (i1 + 2 - (i + 3));
                        var nCir = GetCircleArc3d(pts[i], pts[i1], pts[(int)(0.5 * (i1 - 1 + i))], nR);
                        // The arc keeps growing only while all points and chord midpoints stay
                        // within tolerance and the newest turn is within 0.05π (9°) of straight,
                        // tighter than the 0.15π test used to start.
                        var lp = IsProperAndMidPoints(check, nCir.Center, nCir.Radius, do_lech_max) && Coords.InternalAngle(pts[i1 - 2], pts[i1 - 1], pts[i1]).Eq(Math.PI, 0.1 * Math.PI / 2);
                        if (i1 == pts.Count - 1 || lp == false)
                        {
                            // On failure or at the last point, the arc is rebuilt through pts[i]
                            // and pts[i1-1] with the previous radius, leaving out the point that
                            // broke the fit.
                            nCir = GetCircleArc3d(pts[i], pts[i1 - 1], pts[(int)(0.5 * (i1 - 1 + i))], old_Radius);
                            // If the very first extension fails and the two chord midpoints are
                            // off the circle, both segments become lines instead of an arc.
                            if (i1 == i + 3 && !IsProper(new List<Point3d> { pts[i].MidPointTo(pts[i + 1]), pts[i + 1].MidPointTo(pts[i + 2]) }, nCir.Center, nCir.Radius, do_lech_max))
                            {
                                // 設為線
                                lns.Add(new Line(pts[i], pts[i + 1]));
                                lns.Last().AddXdata("MIVELIA.FitC", "pts[i], pts[i + 1]", lns.Count - 1, check.Count, check[0].ToXY(check.Last()));
                                lns.Last().ColorIndex = 51;
                                crv.Add(lns.Last());
                                lns.Add(new Line(pts[i + 1], pts[i + 2]));
                                lns.Last().ColorIndex = 52;
                                crv.Add(lns.Last());
                                lns.Last().AddXdata("MIVELIA.FitC", "pts[i + 1], pts[i + 2]", lns.Count - 1, check.Count, check[0].ToXY(check.Last()));
                                i++;
                                break;
                            }
                            // The arc runs from pts[i] to pts[i1-1], with the middle sample
                            // choosing which of the two arc directions is kept.
                            arcs.Add(GetNearArc3d(nCir.Center, old_Radius,
                                pts[i], // 圓弧起點
                                pts[i1 - 1],
                                pts[(int)(0.5 * (i1 - 1 + i))]));
                            // Arc colors alternate between 3 and 2 so neighbouring arcs can be
                            // told apart.
                            arcs.Last().ColorIndex = 2 + (arcs.Count) % 2;
                            arcs.Last().AddXdata("MIVELIA.FitC", arcs.Count - 1, check.Count, check[0].ToXY(check.Last()));
                            crv.Add(arcs.Last());
                            // With the loop's i++ the next piece starts at i1-1, the arc's end;
                            // e.g. an arc over pts4..pts8 sets i to 7, so scanning resumes at 8.
                            i = i1 - 2; // 間斷點
                            break;
                        }
                        old_Radius = nR;
                        if (lp == false) break;
                    }
                }
            }
            // For a closed list, a line joins the last point to the nearer endpoint of the last
            // line or last arc when they are more than 1e-5 apart.
            if (pts[0].Dist2d(pts.Last(1)) < 0.00001)
            {
                var startEnd = new List<Point3d>();
                if (lns.Any()) startEnd.Add(new[] { lns.Last().StartPoint, lns.Last().EndPoint });
                if (arcs.Any()) startEnd.Add(new[] { arcs.Last().StartPoint, arcs.Last().EndPoint });
                if (startEnd.Count > 0)
                {
                    var near = pts.Last(1).Near(startEnd);
                    if (near.Dist2d(pts.Last(1)) > 0.00001)
                    {
                        lns.Add(new Line(pts.Last(1), near));
                        lns.Last().ColorIndex = 11;
                    }
                }
            }



            var crvDbL = crv.LastOrDefault();
            // On an open point list, bridge any gap between the end of the last fitted piece and
            // the last point; a closed list was joined above.
            if (crvDbL != null && pts[0].Dist2d(pts.Last(1)) >= 0.00001 && crv.Last().EndPoint.Dist2d(pts.Last(1)) > 0.00001)
            {
                lns.Add(new Line(crvDbL.EndPoint, pts.Last(1)));
                lns.Last().ColorIndex = 150;
            }


            return arcs;
        }

        /// <summary>
        /// Same walk as FitCurve but without the long-segment tests, Xdata tags, piece tracking or
        /// the final gap bridge on open lists.
        /// </summary>
        static List<Arc> FitCurve1(this Point3dCollection pts, ref List<Arc> arcs, ref List<Line> lns, double do_lech_max)
        {
            for (int i = 0; i < pts.Count - 2; i++)
            {
                if (!Coords.InternalAngle(pts[i], pts[i + 1], pts[i + 2]).Eq(Math.PI, 0.15 * Math.PI))
                {
                    lns.Add(new Line(pts[i], pts[i + 1]));
                    lns.Last().ColorIndex = 30;
                }
                else
                {
                    var old_Radius = new CircularArc3d(pts[i], pts[i + 1], pts[i + 2]).Radius;

                    var check = new List<Point3d> { pts[i], pts[i + 1], pts[i + 2] };
                    for (int i1 = i + 3; i1 < pts.Count; i1++)
                    {
                        check.Add(pts[i1]);
                        var Radius = new CircularArc3d(pts[i], pts[i1 - 1], pts[i1]).Radius;
                        var nR = (old_Radius * (i1 + 1 - (i + 3)) + Radius) / (i1 + 2 - (i + 3));
                        var nCir = GetCircleArc3d(pts[i], pts[i1], pts[(int)(0.5 * (i1 - 1 + i))], nR);
                        var lp = IsProperAndMidPoints(check, nCir.Center, nCir.Radius, do_lech_max) && Coords.InternalAngle(pts[i1 - 2], pts[i1 - 1], pts[i1]).Eq(Math.PI, 0.1 * Math.PI / 2);
                        if (i1 == pts.Count - 1 || lp == false)
                        {
                            nCir = GetCircleArc3d(pts[i], pts[i1 - 1], pts[(int)(0.5 * (i1 - 1 + i))], old_Radius);
                            if (i1 == i + 3 && !IsProper(new List<Point3d> { pts[i].MidPointTo(pts[i + 1]), pts[i + 1].MidPointTo(pts[i + 2]) }, nCir.Center, nCir.Radius, do_lech_max))
                            {
                                // 設為線
                                lns.Add(new Line(pts[i], pts[i + 1]));
                                lns.Last().ColorIndex = 51;
                                lns.Add(new Line(pts[i + 1], pts[i + 2]));
                                lns.Last().ColorIndex = 52;
                                i++;
                                break;
                            }
                            arcs.Add(GetNearArc3d(nCir.Center, old_Radius,
                                pts[i], // 圓弧起點
                                pts[i1 - 1],
                                pts[(int)(0.5 * (i1 - 1 + i))]));
                            arcs.Last().ColorIndex = 2 + (arcs.Count) % 2;
                            i = i1 - 2; // 間斷點
                            break;
                        }
                        old_Radius = nR;
                        if (lp == false) break;
                    }
                }
            }
            if (pts[0].Dist2d(pts.Last(1)) < 0.00001)
            {
                var startEnd = new List<Point3d>();
                if (lns.Any()) startEnd.Add(new[] { lns.Last().StartPoint, lns.Last().EndPoint });
                if (arcs.Any()) startEnd.Add(new[] { arcs.Last().StartPoint, arcs.Last().EndPoint });
                if(startEnd.Count > 0)
                {
                    var near = pts.Last(1).Near(startEnd);
                    if (near.Dist2d(pts.Last(1)) > 0.00001)
                    {
                        lns.Add(new Line(pts.Last(1), near));
                        lns.Last().ColorIndex = 11;
                    }
                }
            }
            return arcs;
        }

       
        /// <summary>
        /// True when every given point lies within do_lech of the line through start and end; an
        /// empty pts gives true.
        /// </summary>
        public static bool IsOnLine(this Point3d start, Point3d end, double do_lech, params Point3d[] pts)
        {
            return pts.Any(x => x.DistanceTo(start, end) > do_lech) == false;
        }

        /// <summary>
        /// True when every point's 2D distance from Center matches dist within do_lech; an empty
        /// sequence gives true.
        /// </summary>
        public static bool IsProper(this IEnumerable<Point3d> pts, Point3d Center, double dist, double do_lech)
        {
            return pts.Any(x => x.Dist2d(Center).Eq(dist, do_lech) == false) == false;
        }

        /// <summary>
        /// Also tests the midpoints of consecutive points, so a chord that cuts inside the circle
        /// fails even when its endpoints sit on it.
        /// </summary>
        public static bool IsProperAndMidPoints(this IEnumerable<Point3d> pts, Point3d Center, double dist, double do_lech)
        {
            return pts.IsProper(Center, dist, do_lech) &&
                    (pts.Count() < 2 || pts.MidPoints().IsProper(Center, dist, do_lech));
        }






        /// <summary>
        /// Picks, through Far relative to checkPoint, one of the two centers of radius radius
        /// through p1 and p2, and returns a full circle in the XY plane.
        /// </summary>
        public static CircularArc3d GetCircleArc3d(this Point3d p1, Point3d p2, Point3d checkPoint, double radius)
        {
            
            return new CircularArc3d(checkPoint.Far(p1.GetCircleCenters(p2, radius)), Vector3d.ZAxis, radius);
        }

        /// <summary>
        /// An Arc runs counterclockwise from its start angle, so both orders are built and the one
        /// passing closer to arcCheck is returned.
        /// </summary>
        public static Arc GetNearArc3d(this Point3d Center, double radius, Point3d p1, Point3d p2, Point3d arcCheck)
        {
            var p1p2 = new Arc(Center, radius, Center.GetAngleTo(p1), Center.GetAngleTo(p2));
            var p2p1 = new Arc(Center, radius, Center.GetAngleTo(p2), Center.GetAngleTo(p1));
            var chk1 = p1p2.MinDist(arcCheck, false);
            var chk2 = p2p1.MinDist(arcCheck, false);
            return chk1 < chk2 ? p1p2 : p2p1;
        }

        /// <summary>
        /// Returns the two centers of circles of the given radius through p1 and p2, one on each
        /// side of the chord; Z is always 0.
        /// </summary>
        public static List<Point3d> GetCircleCenters(this Point3d p1, Point3d p2, double radius)
        {
            var c1 = new Point3d(
                CenterX(p1.X, p1.Y, p2.X, p2.Y, radius, 1),
                CenterY(p1.X, p1.Y, p2.X, p2.Y, radius, 1),
                0);
            var c2 = new Point3d(
                CenterX(p1.X, p1.Y, p2.X, p2.Y, radius, -1),
                CenterY(p1.X, p1.Y, p2.X, p2.Y, radius, -1),
                0);
            return new List<Point3d> { c1, c2 };
        }

        /// <summary>
        /// Chord midpoint plus k·sqrt(r² − (d/2)²) along the unit normal; for (0,0), (6,0) and r=5,
        /// h=4 gives centers (3,4) and (3,−4). A radius below d/2 gives NaN, and coincident points
        /// divide by zero.
        /// </summary>
        private static double CenterX(double x1, double y1, double x2, double y2, double radius, double k = 1)
        {
            var r2 = radius * radius;
            var d = Math.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)));
            return 0.5 * (x1 + x2) + k * (Math.Sqrt(
                        r2 - 0.5 * d * (0.5 * d)) * ((y1 - y2) / d));
        }
        private static double CenterY(double x1, double y1, double x2, double y2, double radius, double k = 1)
        {
            var r2 = radius * radius;
            var d = Math.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)));
            return 0.5 * (y1 + y2) + k * (Math.Sqrt(
                        r2 - 0.5 * d * (0.5 * d)) * ((x2 - x1) / d));
        }

        /// <summary>
        /// Yields the n−1 midpoints of consecutive points; zero or one point yields nothing.
        /// </summary>
        public static IEnumerable<Point3d> MidPoints(this IEnumerable<Point3d> pts)
        {
            if (pts.Count() > 1)
                for (var i = 0; i < pts.Count() - 1; i++)
                    yield return pts.ElementAt(i).MidPointTo(pts.ElementAt(i + 1), 0.5);
        }

       
    }

}
