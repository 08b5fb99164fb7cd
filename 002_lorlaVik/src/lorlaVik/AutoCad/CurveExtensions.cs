/*
 * Extension methods over ZwCAD curves and database objects for geometric queries and edits:
 * building arcs, testing whether curves overlap or lie on one another, trimming and breaking
 * curves at intersections, extending curve ends, chaining exploded segments back into polylines,
 * and finding centroids and bounding-box points. Most of the higher-level routines rest on a few
 * primitives here. MinDist measures point-to-curve distance through GetClosestPointTo,
 * BreakByPoints splits a curve at parameters collected from points, and TryExtend(Curve, Point3d)
 * extends whichever end lies nearer a target. OverKill, BreakInSets, TrimCurveOutside and
 * RemoveStraight chain these primitives together. Some methods mutate their input curves in place
 * (ReverseFollow, the TryExtend family, ExtendInside), while others return clones or new entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{public static class CurveExtensions{

    /// <summary>
    /// Builds an arc through three points by turning a geometric CircularArc3d into a database
    /// entity. Returns null when p2.Inside(p1, p3) holds, and the as-cast also yields null if
    /// CreateFromGeCurve produces a curve that is not an Arc.
    /// </summary>
    public static Arc NewArc
            (this Point3d p1, Point3d p2, Point3d p3)
    {
        if (p2.Inside(p1, p3)) return null;
        return
            ZwSoft.ZwCAD.DatabaseServices.Curve.CreateFromGeCurve(
                new ZwSoft.ZwCAD.Geometry.CircularArc3d(p1, p2, p3))
            as Arc;
    }
    /// <summary>
    /// Flags for the params overload of Eq; Reverse lets the Start and End checks also accept the
    /// other curve's opposite end.
    /// </summary>
    public enum CurveMatch{Start,End,Mid,Length,Coordinates,Reverse}
    /// <summary>
    /// Drops curves that lie on another curve of the sequence. For each pair i &lt; j, curve j is
    /// marked when the two may intersect (CanIntersectsWith with .51) and j lies on i within tol.
    /// Marked curves are removed with Except at the end. Only j is ever tested against i, so which
    /// of two overlapping curves survives depends on input order. cvs is re-enumerated by Count and
    /// ElementAt on every step, so it should be a stable, cheaply indexed sequence such as a list.
    /// </summary>
    public static List<T> OverKill<T>(this IEnumerable<T> cvs, double tol = 1e-3) where T : Curve
    {
        var ls = new List<T>();
        // With zero or one curve there are no pairs, and the result is a plain copy of the input.
        if (cvs.Count() > 1)
            for (var i = 0; i < cvs.Count() - 1; ++i)
            {
                // The names shorter and longer only reflect position in the sequence; lengths are
                // never compared.
                T shorter = cvs.ElementAt(i);
                // A curve already marked as lying on an earlier one is not used as a reference for
                // later curves.
                if (!ls.Contains(shorter))
                    for (var j = i + 1; j < cvs.Count(); ++j)
                    {
                        T longer = cvs.ElementAt(j);
                        if (ls.Contains(longer)) continue;
                        if (shorter.CanIntersectsWith(longer, .51) &&
                            longer.IsLieOn(shorter, tol))
                            ls.Add(longer);
                    }
            }
        return cvs.Except(ls).ToList();
    }
    /// <summary>
    /// Decides whether cv runs along othercv. Circles match only circles with the same 2D center
    /// and a radius equal within tol. Otherwise the start, end and midpoint of cv must each be
    /// within tol of othercv. Lines pass on those three samples alone, polylines need extra
    /// samples, and every other type returns false. Example: line (0,0)-(5,0) against line
    /// (-1,0)-(10,0) gives three zero distances, so true.
    /// </summary>
    public static bool IsLieOn(this Curve cv, Curve othercv, double tol = 1e-3)
    {
        if (cv is Circle cir1 && othercv is Circle cir2)
            return cir1.Center.Dist2d(cir2.Center) < tol && cir1.Radius.Eq(cir2.Radius, tol);
        if (cv is Circle || othercv is Circle) return false;
        // An Arc only goes on when othercv has exactly the same runtime type.
        if (cv is Arc && othercv.GetType() != cv.GetType()) return false;
        if (cv.StartPoint.MinDist(othercv) > tol ||
            cv.EndPoint.MinDist(othercv) > tol ||
            cv.MidPoint(.5).MinDist(othercv) > tol) return false;
        if (cv is Line) return true;
        if (cv is Polyline || cv is Polyline2d || cv is Polyline3d)
        {
            // Polyline vertices sit at whole parameters, so i and i + .5 sample each vertex and
            // each segment middle. For an open lightweight polyline with three vertices the
            // parameters run 0 to 2, and the samples are 0, 0.5, 1 and 1.5.
            var start2 = cv.GetParameterAtPoint(cv.StartPoint);
            var end2 = cv.GetParameterAtPoint(cv.EndPoint);
            for (var i = (int)Math.Floor(start2); i < end2; i++)
            {
                if (cv.GetPointAtParameter(i).MinDist(othercv) > tol) return false;
                if (cv.GetPointAtParameter(.5 + i).MinDist(othercv) > tol) return false;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// First derivative at the start point: it points along the direction of travel, and its length
    /// depends on the curve's parametrization.
    /// </summary>
    public static Vector3d FirstVector(this Curve cv)
    {
        return cv.GetFirstDerivative(cv.StartPoint);
    }

    public static Vector3d LastVector(this Curve cv)
    {
        return cv.GetFirstDerivative(cv.EndPoint);
    }

    /// <summary>
    /// Steps from the start point by its derivative and checks whether the landing point is still
    /// within 0.001 of the curve. If it is, the derivative is turned by Math.PI through RotateBy;
    /// otherwise it is returned unchanged.
    /// </summary>
    public static Vector3d FirstVectorInside(this Curve cv)
    {
        return !(cv.MinDist(cv.StartPoint + cv.GetFirstDerivative(cv.StartPoint)) > 0.001)
            ? cv.GetFirstDerivative(cv.StartPoint).RotateBy(Math.PI)
            : cv.GetFirstDerivative(cv.StartPoint);
    }

    /// <summary>
    /// Same test as FirstVectorInside, made at the end point with the derivative there.
    /// </summary>
    public static Vector3d LastVectorInside(this Curve cv)
    {
        return !(cv.MinDist(cv.EndPoint + cv.GetFirstDerivative(cv.EndPoint)) > 0.001)
            ? cv.GetFirstDerivative(cv.EndPoint).RotateBy(Math.PI)
            : cv.GetFirstDerivative(cv.EndPoint);
    }

    /// <summary>
    /// Copies public instance properties from source to target by reflection. A property is copied
    /// only when both sides can read and write it and the name and type match exactly. Setter
    /// failures come back as TargetInvocationException; their inner message goes to EDs.Princ and
    /// the loop continues. The target's property list is fetched again for every source property.
    /// </summary>
    public static void CopyTo(this DBObject source, DBObject target)
    {
        foreach (var pi in source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            var foundProperty = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == pi.Name && p.PropertyType == pi.PropertyType && p.CanRead && p.CanWrite);
            // Properties whose type name is Point3d are skipped, so positional properties such as
            // StartPoint and EndPoint are not copied.
            if (pi.CanRead && pi.CanWrite && pi.PropertyType.Name != "Point3d" && foundProperty != null)
            {
                try
                {
                    foundProperty.SetValue(target, pi.GetValue(source, null), null);
                }
                catch (TargetInvocationException ex)
                {
                    EDs.Princ(ex.InnerException.Message);
                }
            }
        }
    }
    /// <summary>
    /// Collects offsets on both sides: the curves for +offset come first, followed by those for
    /// -offset.
    /// </summary>
    public static List<Curve> GetTwoOffset(this Curve cv, double offset)
    {
        var ls0 = cv.GetOffsetCurves(offset);
        foreach (Curve item in cv.GetOffsetCurves(-offset)) ls0.Add(item);
        return ls0.ToList().ToList<Curve>();
    }
    /// <summary>
    /// Builds a two-vertex polyline from the start to the end of _ln, so any curvature is dropped.
    /// Layer, linetype, weight and scale come from c0 when it is given, otherwise from _ln itself.
    /// </summary>
    public static Polyline ToPolyline2Point(this Curve _ln, Curve c0 = null)
    {
        var st = c0 ?? _ln;
        Polyline pl = Curves.FromVertexs(new[] { _ln.StartPoint, _ln.EndPoint });
        pl.Layer = st.Layer;
        pl.SetLinetype(st.Linetype);
        pl.LineWeight = st.LineWeight;
        pl.LinetypeScale = st.LinetypeScale;
        // Only color indices 0 through 256 are copied, covering ByBlock (0), the fixed palette and
        // ByLayer (256).
        if (st.ColorIndex >= 0 && st.ColorIndex <= 256)
            pl.ColorIndex = st.ColorIndex;

        return pl;
    }

    /// <summary>
    /// Starts from true and ANDs in each requested check, so an empty flag list always returns
    /// true. tol is passed only to the Length comparison; the point checks use Point3d.Eq with its
    /// own default.
    /// </summary>
    public static bool Eq(this Curve cv, Curve thatcv, double tol = .001, params CurveMatch[] cm)
    {
        var r = true;
        if (cm.Contains(CurveMatch.Start))
            r = r && (cm.Contains(CurveMatch.Reverse) ?
            cv.StartPoint.Eq(thatcv.EndPoint) || cv.StartPoint.Eq(thatcv.StartPoint)
            : cv.StartPoint.Eq(thatcv.StartPoint));
        if (cm.Contains(CurveMatch.End))
            r = r && (cm.Contains(CurveMatch.Reverse) ?
            cv.EndPoint.Eq(thatcv.StartPoint) || cv.EndPoint.Eq(thatcv.EndPoint)
            : cv.EndPoint.Eq(thatcv.EndPoint));
        if (cm.Contains(CurveMatch.Mid))
            r = r && cv.MidPoint(.5).Eq(thatcv.MidPoint(.5));

        if (cm.Contains(CurveMatch.Length))
            r = r && cv.Length().Eq(thatcv.Length(), tol);
        return r;
    }

    /// <summary>
    /// True when cv and thatcv share a stretch rather than just touching. For each vertex of cv
    /// within tol of thatcv, a point delta further along cv is also tested. Example: a vertex at
    /// distance 0 gives p = 0.01, and the point 0.01 along cv must lie on thatcv too.
    /// </summary>
    public static bool IsOverrideTo(this Curve cv, Curve thatcv, double tol = .001, double delta = .01)
    {
        foreach (var pt in cv.Coordinates())
            if (pt.MinDist(thatcv).Eq(0, tol))
            {
                var p = cv.GetDistAtPoint(pt.GetClosestPointTo(cv));
                // Near the start the step goes forward, elsewhere it goes backward, so p stays
                // inside the curve. The extra 1e-5 lets a vertex lying exactly delta from the
                // start still step forward.
                p = p.Eq(0, delta + .00001) ? p + delta : p - delta;
                if (cv.GetPointAtDist(p).MinDist(thatcv).Eq(0, tol)) return true;
            }
        return false;
    }

    public static bool IsOverride2WaysTo(this Curve cv, Curve thatcv, double tol = .001, double delta = .01)
    {
        // Tries both directions, because a short curve covered by a long one may only show the
        // overlap from one side.
        if (cv.IsOverrideTo(thatcv, tol, delta)) return true;
        return thatcv.IsOverrideTo(cv, tol, delta);
    }


    /// <summary>
    /// Turn around this curve
    /// </summary>
    /// <param name="cv"></param>
    /// <param name="cvFollow"></param>
    /// <returns>IsTurn</returns>
    public static bool ReverseFollow(this Curve cv, Curve cvFollow)
    {
        // Projects both ends of cv onto cvFollow and compares their distances along it. If cv's
        // start lands further along than its end, cv is reversed in place so both run the same
        // way. Example: cvFollow (0,0)-(10,0), cv (8,1)-(2,1): distStart 8 > distEnd 2, so cv is
        // reversed and true is returned.
        var distStart = cvFollow.GetDistAtPoint(cv.StartPoint.GetClosestPointTo(cvFollow));
        var distEnd = cvFollow.GetDistAtPoint(cv.EndPoint.GetClosestPointTo(cvFollow));
        if (distStart > distEnd)
        {
            cv.ReverseCurve();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Turn double or n straight vggs connected to a polyline
    /// </summary>
    /// <param name="cv0"></param>
    /// <param name="tol"></param>
    /// <returns></returns>
    public static Curve RemoveStraight(this Curve cv0, double tol = .001)
    {
        // Rejoins the exploded pieces of cv0 into polylines. Each pass sets closed or near-closed
        // pieces aside and seeds a polyline from the first remaining open piece. It grows the
        // chain from the seed's end, reverses it, grows from the other end, and reverses it back.
        // Only the first object gathered in dbs is returned: a set-aside closed piece when there
        // is one, otherwise the first polyline built.
        List<Curve> cvs = cv0.Explode<Curve>();
        DBObjectCollection dbs = new DBObjectCollection();
        // With fewer than two pieces there is nothing to join, and null is returned.
        if (cvs.Count < 2) return null;
        bool completed = false;
        while (!completed && cvs.Count > 0)
        {
            int n = 0, nNull = 0;
            int iStart = -1;
            //Add back closed curves and short curves
            for (int i = 0; i < cvs.Count; i++)
            {
                Curve cv = cvs[i];
                if (cv == null) { nNull++; continue; }
                // Closed pieces, and pieces whose ends are closer than tol, are kept as they are.
                // Removing inside the for loop needs i-- so the element moved into slot i is not
                // skipped.
                if (cv.Closed || cv.StartPoint.DistanceTo(cv.EndPoint) < tol)
                {
                    dbs.Add(cv);
                    cvs.Remove(cv);
                    i--;
                }
                else
                {
                    n++;
                    if (iStart == -1) iStart = i;
                }
            }

            // Polylines take cv0's XData and layer so they keep the source curve's data.
            if (iStart >= 0)
            {
                var cv = cvs[iStart];
                Polyline pl = new Polyline();
                //Copy Xdata to new polyline
                if (cv0.XData != null)
                    pl.XData = cv0.XData;
                //Copy Layer to new polyline
                if (cv0.LayerId != ObjectId.Null)
                    pl.LayerId = cv0.LayerId;

                // The seed's bulge goes on its first vertex so an arc seed keeps its curvature; a
                // straight seed gets 0.
                pl.AddVertexAt(pl.NumberOfVertices, cv.StartPoint.To2d(), cv is Arc arc ? arc.GetArcBulge() : 0, 0, 0);
                pl.AddVertexAt(pl.NumberOfVertices, cv.EndPoint.To2d(), 0, 0, 0);
                cvs.Remove(cv);
                Point3d pc = cv.EndPoint;
                Curve cvError = cv;
                // cvsCount starts one above the count so the loop runs at least once. The loop
                // stops when a pass removes no piece, because nothing touches pc, or when only
                // nulls remain.
                int cvsCount = cvs.Count + 1;
                while (cvs.Count > nNull && cvs.Count < cvsCount)
                {
                    cvsCount = cvs.Count;
                    foreach (Curve item in cvs)
                    {
                        if (item.StartPoint.Equal(pc, tol) || item.EndPoint.Equal(pc, tol))
                        {
                            // pc.Far picks one of item's two ends as p, and p becomes the new open
                            // end of the chain.
                            var p = pc.Far(item.StartPoint, item.EndPoint);
                            // If p lies on the extension of the previous piece (MinDist with
                            // extend true) and both pieces have the same type, the last vertex is
                            // pushed out to p instead of adding one. Collinear straight runs
                            // therefore collapse into a single segment.
                            if (cvError.MinDist(p, true).Eq(0, 1e-5) && cvError.GetType() == item.GetType())
                                pl.TryExtend(p);
                            else
                            {
                                // The bulge goes on the current last vertex, so it shapes the
                                // segment that leads to p. Its second argument tells
                                // BulgeFromCurve whether item's end point is the one touching pc.
                                double bulge = Curves.BulgeFromCurve(item, item.EndPoint.Equal(pc, tol));
                                if (bulge != 0)
                                    pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge);
                                pl.AddVertexAt(pl.NumberOfVertices, p.To2d(), 0, 0, 0);
                            }
                            cvs.Remove(item);
                            pc = p;
                            cvError = item;
                            // The scan restarts after every join because cvs was modified, and
                            // continuing a foreach over a changed List throws.
                            break;
                        }
                    }
                }
                // Reversing moves the seed's start to the polyline's end so the second loop grows
                // the chain the other way. cvError becomes a reversed clone of the seed so the
                // collinearity test sees it in that direction.
                pl.ReverseCurve();
                pc = pl.EndPoint;
                cvError = cv.Clone() as Curve;
                cvError.ReverseCurve();
                cvsCount = cvs.Count + 1;
                while (cvs.Count > nNull && cvs.Count < cvsCount)
                {
                    cvsCount = cvs.Count;
                    foreach (Curve item in cvs)
                    {
                        if (item.StartPoint.Equal(pc, tol) || item.EndPoint.Equal(pc, tol))
                        {
                            var p = pc.Far(item.StartPoint, item.EndPoint);
                            if (cvError.MinDist(p, true).Eq(0, 1e-5) && cvError.GetType() == item.GetType())
                                pl.TryExtend(p);
                            else
                            {
                                double bulge = Curves.BulgeFromCurve(item, item.EndPoint.Equal(pc, tol));
                                if (bulge != 0)
                                    pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge);
                                pl.AddVertexAt(pl.NumberOfVertices, p.To2d(), 0, 0, 0);
                            }
                            cvs.Remove(item);
                            pc = p;
                            cvError = item;
                            break;
                        }
                    }
                }
                // Reversing again restores the seed's original direction before the polyline is
                // stored.
                pl.ReverseCurve();
                dbs.Add(pl);
                // Pieces that touched neither chain end stay in cvs, and the next pass seeds
                // another polyline from them.
                if (cvs.Count == nNull) completed = true;
            }
        }

        return dbs.FirstOrDefault<Curve>();
    }

    /// <summary>
    /// Equal when lengths agree within tol and the endpoints match in either order. Calls that pass
    /// no CurveMatch flags bind here rather than to the params overload, because C# prefers the
    /// non-expanded form.
    /// </summary>
    public static bool Eq(this Curve cv, Curve thatcv, double tol = .001)
    {
        return cv.Length().Eq(thatcv.Length(), tol) && cv.EqStartEnd(thatcv);
    }

    /// <summary>
    /// Endpoints may match directly or swapped, so a reversed copy still counts as equal.
    /// </summary>
    public static bool EqStartEnd(this Curve cv, Curve thatcv, double tol = .001)
    {
        return cv.StartPoint.Eq(thatcv.StartPoint, tol) && cv.EndPoint.Eq(thatcv.EndPoint, tol)
            || cv.StartPoint.Eq(thatcv.EndPoint, tol) && cv.EndPoint.Eq(thatcv.StartPoint, tol);
    }
    /// <summary>
    /// Two-vertex polyline carrying the arc's bulge on its first vertex. Only X and Y are taken
    /// from the arc's ends, so the elevation is lost.
    /// </summary>
    public static Polyline ConvertToPolyline(this Arc arc)
    {
        Polyline pl = new Polyline();
        pl.AddVertexAt(0, new Point2d(arc.StartPoint.X, arc.StartPoint.Y), arc.GetArcBulge(), 0, 0);
        pl.AddVertexAt(1, new Point2d(arc.EndPoint.X, arc.EndPoint.Y), 0, 0, 0);
        return pl;
    }

    /// <summary>
    /// Bulge is tan(sweep / 4), with the sweep EndAngle - StartAngle wrapped into [0, 2π). Example:
    /// start 350°, end 10° gives -340° + 360° = 20°, so the bulge is tan(5°) ≈ 0.0875. A quarter
    /// circle gives tan(22.5°) ≈ 0.414.
    /// </summary>
    public static double GetArcBulge(this Arc arc)
    {
        double newStartAngle = arc.EndAngle - arc.StartAngle;
        if (newStartAngle < 0)
        {
            newStartAngle = newStartAngle + 2 * Math.PI;
        }
        return Math.Tan(newStartAngle * 0.25);
    }

    /// <summary>
    /// Depth-first collection of curves reachable from cv0 through shared endpoints within exp.
    /// Direct neighbours come first, then each neighbour's own chain. After each branch the
    /// remaining pool oth is narrowed, so a curve found through one branch is not collected again
    /// by a later one.
    /// </summary>
    public static List<Curve> FindConnected(this Curve cv0, IEnumerable<Curve> _cvs, double exp = .00001)
    {
        List<Curve> added = new List<Curve>();
        List<Curve> oth = new List<Curve>();
        oth.Add(_cvs);
        oth.Remove(cv0);
        // CanIntersectsWith serves as a prefilter before the endpoint test runs.
        var ls = oth.Where(x => x != cv0 && cv0.CanIntersectsWith(x, .51) && cv0.IsConnectedTo(x, exp)).ToList();
        if (ls.Any())
        {
            oth = oth.Except(ls).ToList();
            added.Add(ls);
            foreach (var item in ls)
            {
                var lsMore = item.FindConnected(oth, exp);
                if (lsMore.Any())
                {
                    oth = oth.Except(lsMore).ToList();
                    added.Add(lsMore);
                }
            }
        }

        return added;
    }
    /// <summary>
    /// Keeps the parts of cv inside boundary, using a point polygon sampled from the boundary by
    /// DividePts. With no intersections, a clone of cv is kept when its midpoint is inside.
    /// Otherwise cv is broken at the intersection points and each piece is kept by its midpoint. If
    /// every intersection sits at an end of cv, BreakByPoints hands back cv itself rather than a
    /// copy.
    /// </summary>
    public static DBObjectCollection TrimCurveOutside(this Curve boundary, Curve cv)
    {
        DBObjectCollection result = new DBObjectCollection();
        var bnds = boundary.DividePts();
            // Fewer than three sample points cannot enclose anything; the boundary is logged and
            // processing carries on.
            if (bnds.Count < 3)
                EDs.WriteLine("boundary=" + boundary);
        var pts = Intersectings.IntersectWith(boundary, cv);
        if (pts.Count == 0)
        {
            if (cv.MidPoint().Inside(bnds)) result.Add(cv.Clone() as Curve);
            return result;
        }

        foreach (Curve dbx in cv.BreakByPoints(pts))
        {
            if (dbx.MidPoint().Inside(bnds)) result.Add(dbx);
        }

        return result;
    }

    /// <summary>
    /// Longest kept piece, or null when nothing lies inside.
    /// </summary>
    public static Curve FirstTrimCurveOutside(this Curve boundary, Curve cv)
    {
        var dbs = TrimCurveOutside(boundary, cv);
        if (dbs.Count <= 0)
        {
            return null;
        }

        return dbs.ToList<Curve>().OrderBy(x => x.Length()).LastOrDefault();
    }

    /// <summary>
    /// Mirror of TrimCurveOutside: keeps pieces whose midpoint is not inside the sampled boundary
    /// polygon.
    /// </summary>
    public static DBObjectCollection TrimCurveInside(this Curve boundary, Curve cv)
    {
        DBObjectCollection result = new DBObjectCollection();
        Point3dCollection bnds = boundary.DividePts();
        var pts = Intersectings.IntersectWith(boundary, cv);
        if (pts.Count == 0)
        {
            if (cv.MidPoint().Inside(bnds).Equals(false)) result.Add(cv.Clone() as Curve);
            return result;
        }

        foreach (Curve dbx in cv.BreakByPoints(pts))
        {
            if (dbx.MidPoint().Inside(bnds).Equals(false)) result.Add(dbx);
        }

        return result;
    }

    /// <summary>
    /// Longest piece left outside the boundary, or null when none remains.
    /// </summary>
    public static Curve FirstTrimCurveInside(this Curve boundary, Curve cv)
    {
        var dbs = TrimCurveInside(boundary, cv);
        if (dbs.Count <= 0)
        {
            return null;
        }

        return dbs.ToList<Curve>().OrderBy(x => x.Length()).LastOrDefault();
    }
    /// <summary>
    /// The offset distance is the gap between dragPoint and its closest point on ln. Offsets on
    /// both sides are collected, and the one nearer dragPoint is chosen. Example: line along y = 0
    /// with drag (3,2) gives dist 2, offsets at y = ±2, and the y = 2 curve is returned. Any count
    /// other than two offsets is logged and gives null.
    /// </summary>
    public static Curve OffsetToPoint(this Curve ln, Point3d dragPoint)
    {
        Curve offset = null;
        var pc = ln.GetClosestPointTo(dragPoint, false);
        var dist = pc.DistanceTo(dragPoint);
        var dbs = new DBObjectCollection();
        dbs.Add(ln.GetOffsetCurves(dist));
        dbs.Add(ln.GetOffsetCurves(-dist));
        if (dbs.Count > 2)
            EDs.WriteLine("OffsetToPoint more than one curve in an offset: " + dbs.Count);
        else if (dbs.Count == 2)
        {
            offset = dbs.ToList<Curve>().OrderBy(x => x.MinDist(dragPoint)).FirstOrDefault();
        }
        else
        {
            EDs.WriteLine("OffsetToPoint cannot offset that curve to Point: " + dragPoint + " ds=" + dbs.Count + " d=" + dist);
            EDs.Princ("ln=" + string.Join("\n", ln.Coordinates().ToArray()));
        }
        return offset;
    }
    /// <summary>
    /// Works on a clone, so ln is left untouched. The clone is trimmed to its longest piece inside
    /// bound, and that piece is then extended in place to its intersections with bound.
    /// </summary>
    public static Curve FitInBoundary(this Curve ln, Curve bound)
    {
        Curve offset = null;
        var l0 = ln.Clone() as Curve;
        if (ln == null) throw new Exception("FitInBoundary: Input Curve is null");
        var cv2 = bound.FirstTrimCurveOutside(l0);
        if (cv2 != null)
        {
            cv2.TryExtendToBoundary(bound);
            offset = cv2;
        }
        else
            EDs.Princ("FitInBoundary: FirstTrimCurveOutside return null cv2");
        return offset;
    }
    /// <summary>
    /// Offsets through dragPoint, then fits the result into bound; null if either step fails.
    /// </summary>
    public static Curve OffsetToPointInBoundary(this Curve ln, Curve bound, Point3d dragPoint)
    {
        Curve offset = null;
        var cv = ln.OffsetToPoint(dragPoint);
        if (cv != null)
        {
            cv = cv.FitInBoundary(bound);
            if (cv != null)
            {
                offset = cv;
            }
        }
        return offset;
    }
    /// <summary>
    /// pts is read as pairs (0,1), (2,3) and so on, and an odd last point is ignored. True when
    /// cv's ends match some pair in either order, with the two endpoint distances summing to less
    /// than the fixed 1.0. Example: cv (0,0)-(10,0) against pair (0.3,0),(10,0.4) gives 0.3 + 0.4 =
    /// 0.7, so true.
    /// </summary>
    public static bool IncludedIn(this Curve cv, params Point3d[] pts)
    {
        var dmax = 1.0;
        if (pts.Length < 2) return false;
        var p0 = cv.StartPoint;
        var p1 = cv.EndPoint;
        for (int i = 0; i < pts.Length - 1; i += 2)
            if (p0.DistanceTo(pts[i]) + p1.DistanceTo(pts[i + 1]) < dmax ||
                p1.DistanceTo(pts[i]) + p0.DistanceTo(pts[i + 1]) < dmax)
                return true;
        return false;
    }
    /// <summary>
    /// Same pairwise endpoint test as the array overload, over a list.
    /// </summary>
    public static bool IncludedIn(this Curve cv, List<Point3d> pts)
    {
        var dmax = 1.0;
        if (pts.Count < 2) return false;
        var p0 = cv.StartPoint;
        var p1 = cv.EndPoint;
        for (int i = 0; i < pts.Count - 1; i += 2)
            if (p0.DistanceTo(pts[i]) + p1.DistanceTo(pts[i + 1]) < dmax ||
                p1.DistanceTo(pts[i]) + p0.DistanceTo(pts[i + 1]) < dmax)
                return true;
        return false;
    }

    /// <summary>
    /// Point of pts closest to cv. An empty input yields default(Point3d), the origin.
    /// </summary>
    public static Point3d Near(this Curve cv, params Point3d[] pts)
    {
        var pt = pts.OrderBy(x => x.DistanceTo(cv)).FirstOrDefault();
        return pt;
    }

    /// <summary>
    /// Distance from cv to the nearest point in pts. The nearest point is found by sorting and then
    /// measured again; an empty collection measures from the origin.
    /// </summary>
    public static double DistanceTo(this Curve cv, Point3dCollection pts)
    {
        Point3d pt = pts.Cast<Point3d>().OrderBy(x => x.DistanceTo(cv)).FirstOrDefault();
        return pt.DistanceTo(cv);
    }

    public static double MinDist(this Curve cv, IEnumerable<Point3d> pts)
    {
        Point3d pt = pts.OrderBy(x => x.DistanceTo(cv)).FirstOrDefault();
        return pt.DistanceTo(cv);
    }
    public static Point3d Near(this Curve cv, IEnumerable<Point3d> pts)
    {
        return pts.OrderBy(x => x.DistanceTo(cv)).FirstOrDefault();
    }

    public static Point3d Near(this Curve cv, Point3dCollection pts)
    {
        return pts.ToList().OrderBy(x => x.DistanceTo(cv)).FirstOrDefault();
    }

    /// <summary>
    /// Sorting on the negated distance puts the farthest point first.
    /// </summary>
    public static Point3d Far(this Curve cv, params Point3d[] pts)
    {
        return pts.OrderBy(x => -x.DistanceTo(cv)).FirstOrDefault();
    }

    public static Point3d Far(this Curve cv, IEnumerable<Point3d> pts)
    {
        return pts.OrderBy(x => -x.DistanceTo(cv)).FirstOrDefault();
    }

    public static Point3d Far(this Curve cv, Point3dCollection pts)
    {
        return pts.ToList().OrderBy(x => -x.DistanceTo(cv)).FirstOrDefault();
    }

    /// <summary>
    /// Join lonely points together
    /// </summary>
    /// <param name="gcl">Global curves</param>
    /// <param name="mindist">Minnimum distance</param>
    /// <param name="layer">Layer in command</param>
    public static void JoinLonelyPoints(this DBObjectCollection gcl, double mindist = 5.0, string layer = "0")
    {
        // Pairs up the points returned by LonelyPoints(1). The first remaining point is matched
        // with the point chosen by NearBut, and a ByLayer Line is added to gcl when the two are
        // more than mindist apart. The first point is removed on every pass, so the loop ends once
        // at most one point is left.
        var lonelypts = gcl.LonelyPoints(1);
        while (lonelypts.Count > 1)
        {
            Point3d first = lonelypts[0];
            Point3d second = first.NearBut(mindist, lonelypts.ToArray());
            if (first.DistanceTo(second) > mindist)
            {
                Line ln = new Line(first, second);
                ln.ColorIndex = 256;
                ln.SetLayer(layer);
                gcl.Add(ln);
            }

            lonelypts.Remove(first);
            lonelypts.Remove(second);
        }
    }

    /// <summary>
    /// Areas must agree within tolerance, and every vertex of each polyline must lie within
    /// tolerance of the other. Outlines with different vertex counts can still match when the extra
    /// vertices lie on the other outline.
    /// </summary>
    public static bool Compare(this Polyline pl, Polyline pl1, double tolerance = 0.00001)
    {
        if (Math.Abs(pl.Area - pl1.Area) > tolerance)
            return false;
        bool IsMatch = true;
        for (int i = 0; i < pl.NumberOfVertices; i++)
        {
            IsMatch = pl1.MinDist((pl.GetPoint3dAt(i))) < tolerance;
            if (!IsMatch) break;
        }
        if (IsMatch)
            for (int i = 0; i < pl1.NumberOfVertices; i++)
            {
                IsMatch = pl.MinDist((pl1.GetPoint3dAt(i))) < tolerance;
                if (!IsMatch) break;
            }
        return IsMatch;
    }


    /// <summary>
    /// Builds a polyline through the points and takes its centroid.
    /// </summary>
    public static Point3d Centroid(this Point3dCollection pts)
    {
        return (Curves.FromVertexs(pts) as DBObject).Centroid();
    }

    /// <summary>
    /// Extrudes a region by height 1 into a temporary Solid3d and reads the mass-property centroid.
    /// Z is set to 0 because the solid's centroid sits half the height above the region's plane. A
    /// single Region is used directly; otherwise regions are built from the curves and the first
    /// one is used. Any exception, or no region, returns the origin.
    /// </summary>
    public static Point3d Centroid(this DBObjectCollection objs)
    {
        var center = new Point3d();
        if (objs.Count == 1 && objs[0] is Region sol1)
        {
            Solid3d s1 = new Solid3d();
            s1.Extrude(sol1, 1.0, 0);
            var c1 = new Point3d(s1.MassProperties.Centroid.X, s1.MassProperties.Centroid.Y, 0);
            s1.Dispose();
            return c1;
        }
        try
        {
            if (objs.Count > 0)
            {
                var r = ZwSoft.ZwCAD.DatabaseServices.Region.CreateFromCurves(objs);
                if (r.Count > 0)
                {
                    Solid3d s = new Solid3d();
                    s.Extrude((Region)r[0], 1.0, 0);
                    var centroid = new Point3d(s.MassProperties.Centroid.X, s.MassProperties.Centroid.Y, 0);
                    s.Dispose();
                    return centroid;
                }
            }
        }
        catch
        {
        }
        return center;
    }

    public static Point3d Centroid(this DBObject obj)
    {
        return new DBObjectCollection { obj }.Centroid();
    }

    

    /// <summary>
    /// Uses the curve's bounding-box center as the fallback point.
    /// </summary>
    public static Point3d CentroidInside(this Curve cv)
    {
        return cv.Explode().CentroidInside(cv.MiddleCenter());
    }
    public static Point3d CentroidInside(this Region rg)
    {
        return rg.Explode().CentroidInside(rg.Centroid());
    }
    /// <summary>
    /// r[0] is treated as the outer loop and any later entries as holes. If the outer loop's
    /// centroid falls outside it, or holes exist, the region is triangulated. The largest triangle
    /// whose centroid is inside the outer loop and outside every hole is chosen, with ties broken
    /// by nearness to the first centroid. If no region is formed, pt is returned unchanged.
    /// </summary>
    public static Point3d CentroidInside(this DBObjectCollection dbs, Point3d pt)
    {
        Point3d centroid = pt;
        var r = dbs.CurveToRegion().FirstOrDefault();
        if (r != null)
        {
            if (r.Count > 0)
            {
                centroid = (r[0] as Curve).Centroid();
                var pts0 = (r[0] as Curve).Coordinates();
                if (!centroid.Inside(pts0) || r.Count > 1)
                {
                    // Find point outside any hole
                    var tris = r.Count <= 1 ? new List<Point3dCollection>() : r.ToList().Skip(1).Select(x => (x as Curve).Coordinates()).ToList();
                    var f = new lorlaVik.Triangulate.Triangulator(r).Triangles.Where(x=>
                    {
                        var p = x.Centroid().ToPoint3d().NoZ();
                        return p.Inside(pts0) && !tris.Any(x1 => p.Inside(x1));
                    }).OrderBy(x => -x.Area()).ThenBy(x => x.Centroid().ToPoint3d().Dist2d(centroid)).FirstOrDefault();
                    centroid = f.Centroid().ToPoint3d();
                }
            }
        }
        return centroid;
    }
    /// <summary>
    /// These bounding-box helpers read Bounds.Value, which throws when the entity reports no
    /// bounds. BottomLeft equals MinPoint and TopRight equals MaxPoint.
    /// </summary>
    public static Point3d MinPoint(this DBObject d)
    {
        return d.Bounds.Value.MinPoint;
    }

    public static Point3d MaxPoint(this DBObject d)
    {
        return d.Bounds.Value.MaxPoint;
    }

    public static Point3d BottomRight(this DBObject d)
    {
        return d.Bounds.Value.BottomRight();
    }

    public static Point3d BottomLeft(this DBObject d)
    {
        return d.Bounds.Value.MinPoint;
    }

    public static Point3d BottomCenter(this DBObject d)
    {
        return d.Bounds.Value.BottomCenter();
    }

    public static Point3d TopLeft(this DBObject d)
    {
        return d.Bounds.Value.TopLeft();
    }

    public static Point3d TopCenter(this DBObject d)
    {
        return d.Bounds.Value.TopCenter();
    }

    public static Point3d TopRight(this DBObject d)
    {
        return d.Bounds.Value.MaxPoint;
    }

    public static Point3d MiddleLeft(this DBObject d)
    {
        return d.Bounds.Value.MiddleLeft();
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    [System.Security.SecurityCritical]
    public static Point3d MiddleCenter(this DBObject d)
    {
        // Circles, rays and xlines are answered directly. A ray or xline is unbounded, so its base
        // point is returned instead of an extents center.
        if (d is ZwSoft.ZwCAD.DatabaseServices.Circle cir)
            return cir.Center;
        if (d is ZwSoft.ZwCAD.DatabaseServices.Ray ray)
            return ray.BasePoint;
        if (d is ZwSoft.ZwCAD.DatabaseServices.Xline xline)
            return xline.BasePoint;
        // The two attributes on this method let the catch see AccessViolationException on .NET
        // Framework. Such faults are retried through GeometricExtents.
        try
        {
            return d.Bounds.HasValue ? d.Bounds.Value.MiddleCenter() : (d as Entity).GeometricExtents.MiddleCenter();
        }
        catch (System.AccessViolationException ee)
        {
            EDs.WriteLine("ee=" + ee.Message);
            return (d as Entity).GeometricExtents.MiddleCenter();
        }
    }

    public static Point3d MiddleRight(this DBObject d)
    {
        return d.Bounds.Value.MiddleRight();
    }

    /// <summary>
    /// Snaps givenpt onto the object Nearest picks; if that object is not a curve, givenpt is
    /// returned unchanged.
    /// </summary>
    public static Point3d GetClosestPointTo(this DBObjectCollection dbs, Point3d givenpt, bool extend = false)
    {
        Point3d p1 = givenpt;
        var c1 = dbs.Nearest(givenpt) as Curve;
        if (c1 != null)
            p1 = c1.GetClosestPointTo(p1, extend);
        return p1;
    }

    /// <summary>
    /// Returns one point list per exploded piece, with endpoints rounded to round decimals. Arcs
    /// (exact type only) get start, parametric middle, end and center; every other piece gets just
    /// its two ends.
    /// </summary>
    public static List<Point3dCollection> Get(this Curve cv, int round = 5)
    {
        var r = new List<Point3dCollection>();
        if (cv != null)
            foreach (Curve item in cv.Explode())
            {
                var p0 = item.StartPoint.Round(round);
                var p1 = item.EndPoint.Round(round);
                if (item.GetType() == typeof(Arc))
                {
                    var a = item as Arc;
                    r.Add(new Point3dCollection() { p0, item.GetPointAtParameter(.5 * (item.GetParameterAtPoint(item.StartPoint) + item.GetParameterAtPoint(item.EndPoint))), p1, a.Center });
                }
                else
                {
                    r.Add(new Point3dCollection() { p0, p1 });
                }
            }

        return r;
    }

    /// <summary>
    /// Converts the list to a collection and back so it can share the collection overload.
    /// </summary>
    public static List<T> BreakInSets<T>(this List<T> dbs0, params Point3d[] values) where T : Curve
    {
        return dbs0.ToCollection().BreakInSets(values).ToList<T>();
    }
    public static DBObjectCollection BreakInSets(this DBObjectCollection dbs0, params Point3d[] values)
    {
        return dbs0.BreakInSets(0.001, values);
    }
    /// <summary>
    /// Works on clones, so dbs0 is left untouched. Clones are first extended by up to tol to close
    /// small gaps. Each clone is then broken at its intersections with every clone, plus any given
    /// values within 1e-8 of it. Timing through melteTix runs only when the collection holds more
    /// than 1000 objects.
    /// </summary>
    public static DBObjectCollection BreakInSets(this DBObjectCollection dbs0, double tol, params Point3d[] values)
    {
        var sw = dbs0.Count > 1000 ? new ObjectExtents.melteTix("BreakInSets Count=" + dbs0.Count, true) : null;
        DBObjectCollection r = new DBObjectCollection();
        var dbs0c = dbs0.Clone();
        dbs0c.TryExtend(tol);
        sw?.StopPeriod("TryExtend");
        foreach (Curve cv in dbs0c)
        {
            Point3dCollection pts = Intersectings.IntersectWith(cv, dbs0c);
            if (values != null && values.Length > 0)
                pts.Add(values.Where(x => cv.MinDist(x) < 1e-8));
            if (pts.Count == 0)
            {
                r.Add(cv.Clone() as DBObject);
            }
            else
            {
                r.Add(cv.BreakByPoints(pts, 0.00001));
            }
        }
        sw?.StopPeriod("Broken");
        sw?.EndJob();

        return r;
    }
    /// <summary>
    /// Needs at least two intersections of cv's extension with thatcv; otherwise nothing changes. A
    /// Line gets both ends replaced in the order IntersectWith returns them, so its direction may
    /// flip. Other curves extend toward each point through TryExtend.
    /// </summary>
    public static void TryExtendToBoundary(this Curve cv, Curve thatcv)
    {
        Point3dCollection pts = Intersectings.IntersectWith(cv, thatcv, Intersect.ExtendThis);
        if (pts.Count >= 2)
        {
            if (cv is Line ln)
            {
                ln.StartPoint = pts[0];
                ln.EndPoint = pts[1];
            }
            else
            {
                cv.TryExtend(pts[0]);
                cv.TryExtend(pts[1]);
            }
        }
    }

    /// <summary>
    /// Like TryExtendToBoundary, but the intersect mode is chosen by the caller, and a single
    /// intersection extends whichever end is nearer.
    /// </summary>
    public static void TryExtend(this Curve cv, Curve thatcv, Intersect it)
    {
        Point3dCollection pts = Intersectings.IntersectWith(cv, thatcv, it);
        if (pts.Count >= 2)
        {
            if (cv is Line ln)
            {
                ln.StartPoint = pts[0];
                ln.EndPoint = pts[1];
            }
            else
            {
                cv.TryExtend(pts[0]);
                cv.TryExtend(pts[1]);
            }
        }
        else if (pts.Count == 1)
        {
            cv.TryExtend(pts[0]);
        }
    }

    /// <summary>
    /// Intersections of the extended line with thatcv are de-duplicated and sorted by X ascending,
    /// then by Y descending. The line then spans from the first to the last. Example: hits at
    /// (5,2), (0,0) and (9,1) give start (0,0) and end (9,1).
    /// </summary>
    public static void ExtendInside(this Line cv, Curve thatcv, double tol = .00001)
    {
        var pts1 = Intersectings.IntersectWith(cv, thatcv, Intersect.ExtendThis).ToList().RemoveDuplicate(tol);
        if (pts1.Count >= 2)
        {
            pts1 = pts1.OrderBy(x => x.X).ThenBy(x => -x.Y).ToList();
            cv.StartPoint = pts1[0];
            cv.EndPoint = pts1.LastOrDefault();
        }
    }

    public static void TryExtend(this List<Curve> dbs0, double max)
    {
        dbs0.ToCollection().TryExtend(max);
    }

    /// <summary>
    /// Extends curves in place toward nearby intersections. Only curves longer than max take part.
    /// For each ordered pair, item1 moves to an intersection of its extension with item2 when the
    /// gap d1 is between 1e-10 and max. The point must also sit off one of item1's ends, meaning
    /// that end's distance agrees with d1 within max. Example: max 0.5, line (0,0)-(10,0) and a
    /// vertical line at x = 10.3 give d1 = 0.3, so the end moves to (10.3,0). Earlier extensions
    /// change the geometry later pairs see.
    /// </summary>
    public static void TryExtend(this DBObjectCollection dbs0, double max)
    {
        var extend = max;
        DBObjectCollection dbsx = new DBObjectCollection();
        foreach (Curve item0 in dbs0)
        {
            if (item0.Length() > extend)
                dbsx.Add(item0);
        }

        foreach (Curve item1 in dbsx)
        {
            foreach (Curve item2 in dbsx)
            {
                if (item2 != item1)
                    foreach (var ptInt in Intersectings.IntersectWith(item1, item2, Intersect.ExtendThis))
                    {
                        var d1 = item1.MinDist(ptInt);
                        if (item1.StartPoint.Dist2d(ptInt).Eq(d1, extend) || item1.EndPoint.Dist2d(ptInt).Eq(d1, extend))
                            if (d1 > 0.0000000001 && d1 < extend)
                                item1.TryExtend(ptInt);
                    }
            }
        }
    }
    /// <summary>
    /// Visits each unordered pair once, and either curve of a pair may be extended. IsConnectedTo
    /// with the summed lengths as tolerance is a coarse proximity filter before the intersection
    /// work.
    /// </summary>
    public static void TryExtend2(this DBObjectCollection dbs0, double extend)
    {
        DBObjectCollection dbsx = new DBObjectCollection();
        foreach (Curve item0 in dbs0)
        {
            if (item0.Length() > extend)
                dbsx.Add(item0);
        }

        for (int i = 0; i < dbsx.Count - 1; i++)
        {
            for (int j = i + 1; j < dbsx.Count; j++)
            {
                var item1 = dbsx[i] as Curve;
                var item2 = dbsx[j] as Curve;
                if (item1.IsConnectedTo(item2, item1.Length() + item2.Length()))
                {
                    foreach (var ptInt in Intersectings.IntersectWith(item1, item2, Intersect.ExtendThis))
                    {
                        var d1 = item1.MinDist(ptInt);
                        if (d1 > 0.0000000001 && d1 < extend)
                            if (item1.StartPoint.Dist2d(ptInt).Eq(d1, extend) || item1.EndPoint.Dist2d(ptInt).Eq(d1, extend))
                            {
                                item1.TryExtend(ptInt);
                            }
                    }
                    foreach (var ptInt in Intersectings.IntersectWith(item2, item1, Intersect.ExtendThis))
                    {
                        var d2 = item2.MinDist(ptInt);
                        if (d2 > 0.0000000001 && d2 < extend)
                            if (item2.StartPoint.Dist2d(ptInt).Eq(d2, extend) || item2.EndPoint.Dist2d(ptInt).Eq(d2, extend))
                            {
                                item2.TryExtend(ptInt);
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same ordered-pair extension as TryExtend(DBObjectCollection, double).
    /// </summary>
    static void TryExtend1(this DBObjectCollection dbs0, double extend)
    {
        DBObjectCollection dbsx = new DBObjectCollection();
        foreach (Curve item0 in dbs0)
        {
            if (item0.Length() > extend)
                dbsx.Add(item0);
        }

        foreach (Curve item1 in dbsx)
        {
            foreach (Curve item2 in dbsx)
            {
                if (item2 != item1)
                    foreach (var ptInt in Intersectings.IntersectWith(item1, item2, Intersect.ExtendThis))
                    {
                        var d1 = item1.MinDist(ptInt);
                        if (item1.StartPoint.Dist2d(ptInt).Eq(d1, extend) || item1.EndPoint.Dist2d(ptInt).Eq(d1, extend))
                            if (d1 > 0.0000000001 && d1 < extend)
                            {
                                item1.TryExtend(ptInt);
                            }
                    }
            }
        }
    }
    /// <summary>
    /// Extends the end nearer p first and falls back to the other end. Both failures are swallowed,
    /// so the curve may come back unchanged.
    /// </summary>
    public static void TryExtend(this Curve cv, Point3d p)
    {
        bool javeStart = p.DistanceTo(cv.StartPoint) < p.DistanceTo(cv.EndPoint);
        try
        {
            cv.Extend(javeStart, p);
        }
        catch (ZwSoft.ZwCAD.Runtime.Exception)
        {
            try
            {
                cv.Extend(!javeStart, p);
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
        }
    }

    /// <summary>
    /// These Coordinates overloads delegate to Get and Coords.Get.
    /// </summary>
    public static Point3dCollection Coordinates(this Mline cv)
    {
        return cv.Get();
    }

    public static Point3dCollection Coordinates(this Curve cv)
    {
        return Coords.Get(cv);
    }

    public static Point3dCollection Coordinates(this ObjectId cv)
    {
        return cv.Get();
    }

    public static double MinDistanceTo(this Curve cv, Curve cv1)
    {
        return cv.MinPathTo(cv1).Length();
    }
    /// <summary>
    /// Alternating projection between the curves, starting from cv's midpoint. Each round snaps to
    /// cv1, then back to cv, and continues while the gap shrinks by more than 1e-10, for at most 19
    /// rounds. Returns the pair (point on cv, point on cv1), which can be a local rather than a
    /// global closest pair.
    /// </summary>
    public static KeyValuePair<Point3d, Point3d> MinPathTo(this Curve cv, Curve cv1)
    {
        var mid = cv.MidPoint();
        var mcl = cv1.GetClosestPointTo(mid, false);
        var dist = mid.DistanceTo(mcl);
        var pcn0 = cv.GetClosestPointTo(mcl, false);
        var pcn1 = cv1.GetClosestPointTo(pcn0, false);
        var dist1 = pcn0.DistanceTo(pcn1);

        int countNear = 1;
        while (countNear++ < 20 && dist1 < dist - 1e-10)
        {
            dist = dist1;
            pcn0 = cv.GetClosestPointTo(pcn1, false);
            pcn1 = cv1.GetClosestPointTo(pcn0, false);
            dist1 = pcn0.DistanceTo(pcn1);
        }
        return new KeyValuePair<Point3d, Point3d>(pcn0, pcn1);
    }
    public static double Length(this KeyValuePair<Point3d, Point3d> kp)
    {
        return kp.Key.DistanceTo(kp.Value);
    }
    /// <summary>
    /// With extend true the closest point may lie on the curve's extension.
    /// </summary>
    public static double MinDist(this Curve cv, Point3d p, bool extend = false)
    {
        return p.DistanceTo(cv.GetClosestPointTo(p, extend));
    }

    public static double MinDist(this Point3d p, Curve cv, bool extend = false)
    {
        return p.DistanceTo(cv.GetClosestPointTo(p, extend));
    }

    /// <summary>
    /// Non-curves are skipped. Each curve is split only at the given points within 1e-8 of it, and
    /// curves left unsplit are cloned.
    /// </summary>
    public static DBObjectCollection BreakByPoints(this DBObjectCollection dbs, params Point3d[] values)
    {
        DBObjectCollection r = new DBObjectCollection();
        for (int i = 0; i < dbs.Count; i++)
        {
            Curve cv = dbs[i] as Curve;
            if (cv == null) continue;
            Point3dCollection ptCol = new Point3dCollection();
            if (values != null && values.Length > 0)
            {
                foreach (Point3d p in values)
                {
                    if (cv.MinDist(p) < 1e-8)
                        ptCol.Add(p);
                }
            }
            if (ptCol.Count == 0)
            {
                r.Add(cv.Clone() as DBObject);
            }
            else
            {
                var us = cv.BreakByPoints(ptCol, 0.00001);
                for (var j = 0; j < us.Count; j++)
                    r.Add(us[j]);
            }
        }
        return r;
    }

    public static DBObjectCollection BreakByPoints(this Curve cv, IEnumerable<Point3d> pts, double tol = 0.00001)
    {
        return cv.BreakByPoints(pts.ToCollection(), tol);
    }

    public static DBObjectCollection BreakByPoints(this Curve cv, double tol = 0.00001, params Point3d[] pts)
    {
        return cv.BreakByPoints(new Point3dCollection(pts), tol);
    }

    /// <summary>
    /// Each point is snapped onto cv twice and converted to a parameter. Snaps within tol of either
    /// end are dropped, and so are exact duplicate parameters. With no parameters left, cv itself
    /// is returned rather than a copy. Example: a line of length 10 and points (7,0), (3,0), (10,0)
    /// give parameters 7 and 3 (10 is an end), sorted to 3 and 7, which yields three pieces.
    /// </summary>
    public static DBObjectCollection BreakByPoints(this Curve cv, Point3dCollection pts, double tol = 0.00001)
    {
        DBObjectCollection r = new DBObjectCollection();
        Point3dCollection ps0 = new Point3dCollection();
        if (cv == null)
            return r;
        var xd = cv.XData;
        DoubleCollection re = new DoubleCollection();
        foreach (Point3d pt in pts)
        {
            Point3d p = Point3d.Origin;
            double r0 = 0;
            try
            {
                p = cv.GetClosestPointTo(pt, false);
                p = cv.GetClosestPointTo(p, false);
                if (p.DistanceTo(cv.EndPoint) < tol || p.DistanceTo(cv.StartPoint) < tol) continue;
                r0 = cv.GetParameterAtPoint(p);
                if (!re.Contains(r0))
                {
                    re.Add(r0);
                    ps0.Add(pt);
                }
            }
            catch (Exception ex)
            {
                EDs.WriteLine("GetParameterAtPoint:" + ex.Message);
                EDs.WriteLine("" + pt.ToString() + " d=" + p.DistanceTo(pt).ToString() + " cv: " + cv.StartPoint + "/" + cv.EndPoint);
                EDs.WriteLine("Alll pr=" + String.Join(" ", re.ToArray()));
                EDs.WriteLine("p1=" + p + " r=" + r0);

            }
        }
        if (re.Count == 0)
        {
            r.Add(cv);
            return r;
        }

        // Split parameters must increase, so they are sorted ascending before GetSplitCurves.
        if (re.Count > 1)
        {
            for (int i = 0; i < re.Count - 1; i++)
            {
                for (int j = (i + 1); j < re.Count; j++)
                {
                    if (re[i] > re[j])
                    {
                        var t = re[i];
                        re[i] = re[j];
                        re[j] = t;
                    }
                }
            }
        }

        try
        {
            var br = cv.GetSplitCurves(re);
            foreach (var dbsx in br)
            {
                Entity ce = dbsx as Entity;
                if (ce != null)
                {
                    // Every piece receives the original curve's XData.
                    if (xd != null)
                        ce.XData = xd;
                    r.Add(ce);
                }
            }
        }
        catch (Exception ex)
        {
            EDs.Princ("GetSplitCurves:" + ex.Message);
            foreach (var item in ps0)
                EDs.WriteLine(item.ToString());
            r.Add(cv.Clone() as DBObject);
        }
        return r;
    }

    /// <summary>
    /// Projects a geometric copy of cur onto the plane along its normal and intersects cur with
    /// that projection. The hits are the points where cur lies in the plane. The temporary database
    /// curve is disposed by the using block, and a failed projection returns an empty array.
    /// </summary>
    public static Point3d[] IntersectWith(this Curve cur, Plane p, Intersect its = Intersect.OnBothOperands)
    {
        var pts = new Point3dCollection();

        var gecur = cur.GetGeCurve();
        var gecurprojected = gecur.GetProjectedEntity(p, p.Normal) as ZwSoft.ZwCAD.Geometry.Curve3d;

        if (gecurprojected != null)
        {
            using (var curprojected = ZwSoft.ZwCAD.DatabaseServices.Curve.CreateFromGeCurve(gecurprojected))
                cur.IntersectWith(curprojected, its, pts, IntPtr.Zero, IntPtr.Zero);
        }
        return pts.ToArray();
    }

    /// <summary>
    /// Compares chord angles, not tangents. A difference above 0.9π is reduced by π, up to twice,
    /// so opposite and wrapped-around directions count as parallel. Example: 0.00002 and 6.28316
    /// differ by 6.28314, which becomes 3.14155 and then about 0.000046 &lt; tol, so true.
    /// </summary>
    public static bool IsCodirectionalTo(this Curve cv, Curve cv1, double tol = .0001)
    {
        double a0 = cv.Angle();
        double a1 = cv1.Angle();
        double signed = Math.Abs(a0 - a1);
        if (signed > Math.PI / 10 * 9)
            signed = Math.Abs(signed - Math.PI);
        if (signed > Math.PI / 10 * 9)
            signed = Math.Abs(signed - Math.PI);
        return signed < tol;
    }

    /// <summary>
    /// True when any endpoint of one curve lies within tol (inclusive) of any endpoint of the
    /// other.
    /// </summary>
    public static bool IsConnectedTo(this Curve cv, Curve cv1, double tol = 0.000001)
    {

        return cv1.StartPoint.DistanceTo(cv.StartPoint) <= tol ||
         cv1.StartPoint.DistanceTo(cv.EndPoint) <= tol ||
         cv1.EndPoint.DistanceTo(cv.StartPoint) <= tol ||
         cv1.EndPoint.DistanceTo(cv.EndPoint) <= tol;

    }
    public static bool IsConnectedTo(this Curve cv, Point3d EndPoint, double tol = 0.000001)
    {

        return EndPoint.DistanceTo(cv.StartPoint) <= tol ||
         EndPoint.DistanceTo(cv.EndPoint) <= tol;
    }
    /// <summary>
    /// Opens the object read-only in a short transaction on the working database; a non-curve gives
    /// 0.
    /// </summary>
    public static double Length(this ObjectId id)
    {
        double len = 0;
        using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
        {
            var cvId = tr.GetObject(id, OpenMode.ForRead) as Curve;
            if (cvId != null)
            {
                len = cvId.Length();
            }
            tr.Commit();
        }
        return len;
    }

    /// <summary>
    /// Angle of the chord from start to end, not of the tangent.
    /// </summary>
    public static double Angle(this Curve cv)
    {
        return cv.StartPoint.Angle2d(cv.EndPoint);
    }
    /// <summary>
    /// Tangent at the closest point, turned 90° about Z and normalized, which gives the left-hand
    /// normal relative to the curve's direction.
    /// </summary>
    public static Vector3d NormalVectorAt(this Curve cv, Point3d bspt)
    {
        var v0 = cv.GetFirstDerivative(cv.GetClosestPointTo(bspt, false));
        v0 = v0.RotateBy(Math.PI / 2, Vector3d.ZAxis);
        return v0.GetNormal();
    }
    /// <summary>
    /// Same rotated unit tangent as NormalVectorAt.
    /// </summary>
    public static Vector3d VectorAt(this Curve cv, Point3d bspt)
    {
        var v0 = cv.GetFirstDerivative(cv.GetClosestPointTo(bspt, false));
        v0 = v0.RotateBy(Math.PI / 2, Vector3d.ZAxis);
        return v0.GetNormal();
    }
    /// <summary>
    /// Tangent angle measured with AngleOnPlane against a default Plane. A null curve or any error
    /// returns 0, and errors are logged.
    /// </summary>
    public static double AngleAt(this Curve cur, Point3d pt)
    {
        if (cur == null)
            return 0;
        try
        {
            var v0 = cur.GetFirstDerivative(cur.GetClosestPointTo(pt, false));
            return v0.AngleOnPlane(new Plane());
        }
        catch (System.Exception ex)
        {
            EDs.Princ("AngleAt: " + pt + " d=" + pt.DistanceTo(cur, false) + " " + ex.Message);
            var cvc = cur.Clone();
        }
        return 0;
    }

    /// <summary>
    /// Point at fraction d of the line's length, measured from the start toward the end.
    /// </summary>
    public static Point3d MidPoint(this Line ln, double d = .5)
    {
        return ln.StartPoint.Polar3d(ln.EndPoint, d * ln.Length);
    }

    /// <summary>
    /// Arc-length based. Curves shorter than 1e-10 return their start point and never reach
    /// GetPointAtDist.
    /// </summary>
    public static Point3d MidPoint(this Curve cv, double d = .5)
    {
        return cv.Length() <= 0.0000000001 ? cv.StartPoint : cv.GetPointAtDist(d * cv.Length());
    }

    /// <summary>
    /// A single pass over dbs that grows a chain by matching endpoints with ==. It tracks two open
    /// ends s and e, and each matching curve shifts them and goes into r and added. Being one pass,
    /// a curve that only touches a curve found later in dbs is missed.
    /// </summary>
    public static DBObjectCollection FindConnected(this Curve cv, DBObjectCollection dbs, DBObjectCollection added)
    {
        DBObjectCollection r = new DBObjectCollection();
        Point3d s = cv.StartPoint;
        Point3d e = cv.EndPoint;
        foreach (DBObject dO in dbs)
        {
            if (added.Contains(dO)) continue;
            Curve cv1 = dO as Curve;
            if (cv1 == null)
                continue;
            var sp = cv1.StartPoint;
            var ep = cv1.EndPoint;
            if (sp == s)
            {
                s = e;
                e = ep;
                r.Add(cv1);
                added.Add(cv1);
            }
            else if (ep == s)
            {
                s = e;
                e = sp;
                r.Add(cv1);
                added.Add(cv1);
            }
            else if (sp == e)
            {
                e = ep;
                r.Add(cv1);
                added.Add(cv1);
            }
            else if (ep == e)
            {
                e = sp;
                r.Add(cv1);
                added.Add(cv1);
            }
        }

        return r;
    }
}}
