/*
 * Extension helpers for ZwCAD points and Point3dCollection: LINQ-style wrappers, removal of
 * duplicate and straight-run points within a tolerance, picking a corner from a pair of points,
 * and projecting a point onto a line or curve. Many wrappers copy the collection with ToList and
 * run LINQ on the copy, so they hand back new lists rather than views. Move, Reverse, To2d and the
 * RemoveDuplicate overloads also build new collections. The distance helpers build on each other:
 * DistanceTo and MinDist call Project, and the Curve overloads call Curve.GetClosestPointTo.
 * RemoveStraight is the one helper that changes the collection it is given.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using System;
using System.Collections.Generic;
using System.Linq;

using static lorlaVik.AutoCad.Point3dExtensions;
using static lorlaVik.DataStructure.CollectionExtensions;
using static lorlaVik.DataStructure.ListExtensions;
// ReSharper disable All

namespace lorlaVik.AutoCad
{
    public static class Point3dCollectionExtensions
    {
        /// <summary>
        /// True when p1 lies within 1e-5, by Dist2d, of the point GetUpperLeft picks. If the two
        /// points tie in GetUpperLeft, p2 is picked, so the result is false unless p1 and p2 nearly
        /// coincide.
        /// </summary>
        public static bool IsUpperLeftOf(this Point3d p1, Point3d p2) => p1.Dist2d(p1.GetUpperLeft(p2)) < 1e-5;
        /// <summary>
        /// Smaller X wins. When the X values match within 1e-5, smaller Y wins, but only by more
        /// than 1e-3. For example, (0,5) against (0,7) returns (0,5), while (0,5) against
        /// (0,5.0005) returns the second point.
        /// </summary>
        public static Point3d GetUpperLeft(this Point3d p1, Point3d p2)
        {
            if (p1.X < p2.X - 1e-5) return p1;
            if (p1.X.Eq(p2.X, 1e-5) && p1.Y < p2.Y - 1e-3) return p1;
            return p2;
        }
        /// <summary>
        /// Hands the upper-left pick and both points to Far to choose the result.
        /// </summary>
        public static Point3d GetLowerRight(this Point3d p1, Point3d p2) => GetUpperLeft(p1, p2).Far(p1, p2);
        /// <summary>
        /// Each point is shifted by Point3d.Move into a new collection, and _pts itself is left
        /// unchanged.
        /// </summary>
        public static Point3dCollection Move(this Point3dCollection _pts, double x = 0.0, double y = 0.0, double z = 0.0)
        {
            Point3dCollection pts = new Point3dCollection();
            for (int i = 0; i < _pts.Count; i++) pts.Add(_pts[i].Move(x, y, z));
            return pts;
        }
        /// <summary>
        /// With a predicate and no match, the result is default(Point3d), the origin. Without a
        /// predicate, the first element is read straight from the indexer.
        /// </summary>
        public static Point3d FirstOrDefault(this Point3dCollection pts, Func<Point3d, bool> predicate = null)
        {
            if (predicate != null) return pts.ToList().FirstOrDefault(predicate);
            else return pts[0];
        }
        /// <summary>
        /// OfType&lt;Point3d&gt; turns the non-generic collection into IEnumerable&lt;Point3d&gt;
        /// so that LINQ Select can run on it.
        /// </summary>
        public static List<Point3d> Select(this Point3dCollection pts, Func<Point3d, Point3d> predicate = null) => pts.OfType<Point3d>().Select(predicate).ToList();
        public static List<TResult> Select<TResult>(this Point3dCollection pts, Func<Point3d, TResult> selector) => pts.OfType<Point3d>().Select(selector).ToList();
        public static List<Point3d> Where(this Point3dCollection pts, Func<Point3d, bool> predicate = null) => pts.ToList().Where(predicate).ToList();
        public static int Count(this Point3dCollection pts, Func<Point3d, bool> predicate = null) => pts.ToList().Count(predicate);
        /// <summary>
        /// With no predicate, this only checks Count and makes no list copy.
        /// </summary>
        public static bool Any(this Point3dCollection pts, Func<Point3d, bool> predicate = null)
        {
            if (predicate != null) return pts.ToList().Any(predicate);
            return pts.Count > 0;
        }
        public static bool Any(this Point3dCollection pts, Point3d pt, double tol) => pts.ToList().Any(pt, tol);
        /// <summary>
        /// Runs the same tolerance check as Any(pt, tol).
        /// </summary>
        public static bool Contains(this Point3dCollection pts, Point3d pt, double tol) => pts.ToList().Any(pt, tol);
        /// <summary>
        /// Builds a reversed copy and leaves the order of the input unchanged.
        /// </summary>
        public static Point3dCollection Reverse(this Point3dCollection pts) => pts.ToArray().Reverse().ToCollection();
        /// <summary>
        /// Writes each point as "X,Y" with Z dropped, separated by spaces. double.ToString follows
        /// the current culture, so the decimal separator can vary.
        /// </summary>
        public static string StringJoin(this Point3dCollection pts) => string.Join(" ", pts.ToList().Select(x => x.X.ToString() + "," + x.Y.ToString()));
        public static string StringJoin(this IEnumerable<Point3d> pts) => string.Join(" ", pts.Select(x => x.X.ToString() + "," + x.Y.ToString()));
        public static Point2dCollection To2d(this Point3dCollection pts)
        {
            Point2dCollection Output = new Point2dCollection();
            foreach (Point3d p in pts) Output.Add(p.To2d());
            return Output;
        }
        /// <summary>
        /// i counts back from the end: 1 gives the last point and 2 the one before it. Any indexer
        /// failure is rethrown as a plain Exception.
        /// </summary>
        public static Point3d Last(this Point3dCollection pts, int i = 1)
        {
            try { return pts[pts.Count - i]; }
            catch { throw new Exception("PointListCount = 0"); }
        }
        public static Point3d First(this Point3dCollection pts)
        {
            try { return pts[0]; }
            catch { throw new Exception("PointListCount = 0"); }
        }
        /// <summary>
        /// A null or empty argument adds nothing.
        /// </summary>
        public static void Add(this Point3dCollection pts, params Point3d[] ps)
        {
            if (ps != null && ps.Any()) foreach (var p in ps) pts.Add(p);
        }
        public static void Add(this Point3dCollection pts, IEnumerable<Point3d> ps)
        {
            if (ps != null && ps.Any()) foreach (var p in ps) pts.Add(p);
        }
        public static void Add(this List<Point3d> pts, params Point3d[] ps) { foreach (var p in ps) pts.Add(p); }
        public static void Add(this List<Point3d> pts, Point3dCollection ps) => pts.Add(ps.ToArray());
        /// <summary>
        /// Keeps the first point of each cluster whose 3D distances fall under tol, in input order,
        /// with a quadratic scan. With tol 1e-3, the points (0,0), (0.0005,0), (1,0) become (0,0),
        /// (1,0).
        /// </summary>
        public static Point3dCollection RemoveDuplicate1(this Point3dCollection pts, double tol = 1e-3)
        {
            List<Point3d> Output = new List<Point3d>();
            foreach (Point3d p in pts) if (!Output.Any(x => x.DistanceTo(p) < tol)) Output.Add(p);
            return Output.ToCollection();
        }
        /// <summary>
        /// The default tol here is 1, far looser than the 1e-3 of RemoveDuplicate1.
        /// </summary>
        public static List<Point3d> RemoveDuplicate(this List<Point3d> pts, double tol = 1)
        {
            List<Point3d> Output = new List<Point3d>();
            foreach (Point3d p in pts) if (!Output.Any(x => x.DistanceTo(p) < tol)) Output.Add(p);
            return Output;
        }
        public static Point3dCollection RemoveDuplicate(this Point3dCollection pts, double tol)
        {
            List<Point3d> Output = new List<Point3d>();
            foreach (Point3d p in pts) if (!Output.Any(x => x.DistanceTo(p) < tol)) Output.Add(p);
            return Output.ToCollection();
        }
        /// <summary>
        /// Two or fewer points come back as the same instance.
        /// </summary>
        public static Point3dCollection RemoveStraight(this Point3dCollection pts, double tol = 1e-3)
        {
            if (pts.Count <= 2) return pts;
            Point3dCollection ptsNew = new Point3dCollection();

            // Closing points that repeat the first one within tol are removed from the caller's
            // pts itself, not from a copy.
            bool Closed = pts.Last().Dist2d(pts[0]) < tol;
            while (pts.Last().Dist2d(pts[0]) < tol) pts.RemoveAt(pts.Count - 1);

            for (int i = 0; i < pts.Count; i++)
            {
                // Neighbours wrap around, so for i = 0 the previous point is the last one, and for
                // the last point the next one is pts[0].
                Point3d pt0 = i == 0 ? pts.Last() : pts[i - 1];
                Point3d pt = pts[i];
                Point3d pt1 = i == pts.Count - 1 ? pts[0] : pts[i + 1];
                // A point is dropped when its InternalAngle with the two neighbours is within tol
                // of Math.PI.
                if (!Coords.InternalAngle(pt0, pt, pt1).Eq(Math.PI, tol)) ptsNew.Add(pt);
            }
            // If the input was closed, the first kept point is appended again to restore closure.
            if (Closed) ptsNew.Add(ptsNew[0]);
            return ptsNew;
        }
        /// <summary>
        /// The default tol of 1e-2 differs from the collection overload's 1e-3.
        /// </summary>
        public static List<Point3d> RemoveStraight(this List<Point3d> pts, double tol = 1e-2) => RemoveStraight(pts.ToCollection(), tol).ToList();
        public static Point3d Project(this Point3d pt, Point3d p1, Point3d p2, bool extend)
        {
            // A temporary Line entity supplies GetClosestPointTo and is disposed right after. With
            // extend false, the result stays on the segment.
            Line l = new Line(p1, p2);
            Point3d Output = l.GetClosestPointTo(pt, extend);
            l.Dispose();
            return Output;
        }
        /// <summary>
        /// Finds the foot by intersecting the p1–p2 line with a 1e4-long line from pt, whose angle
        /// is the p1→p2 angle plus 0.5.PI().
        /// </summary>
        public static Point3d Project(this Point3d pt, Point3d p1, Point3d p2) => Coords.Intersect(p1, p2, pt, pt.Polar(p1.GetAngleTo(p2) + 0.5.PI(), 1e4));
        /// <summary>
        /// Does the same as Project, but with every point passed through NoZ first.
        /// </summary>
        public static Point3d Project2d(this Point3d pt, Point3d p1, Point3d p2) => Coords.Intersect(p1.NoZ(), p2.NoZ(), pt.NoZ(), pt.NoZ().Polar(p1.NoZ().GetAngleTo(p2.NoZ()) + 0.5.PI(), 1e4));
        public static Vector3d GetVectorTo(this Point3d pt, Point3d p1, Point3d p2) => pt.GetVectorTo(Coords.Intersect(p1, p2, pt, pt.Polar(p1.GetAngleTo(p2) + 0.5.PI(), 1e4)));
        /// <summary>
        /// Measures the distance to the foot on the unbounded line through p1 and p2.
        /// </summary>
        public static double DistanceTo(this Point3d pt, Point3d p1, Point3d p2) => pt.DistanceTo(pt.Project(p1, p2));

        //Calculate the minimum distance from a point to a straight line.
        //In the general case, the closest point does not lie within the segment.
        public static double MinDist(this Point3d pt, Point3d p1, Point3d p2, bool extend)
        {
            if (!extend)
            {
                // If the foot lies between p1 and p2 per Inside at 1e-6, that distance is used.
                // Otherwise the distance to the endpoint chosen by Near is used.
                Point3d p = pt.Project(p1, p2);
                if (p.Inside(p1, p2, 1e-6)) return pt.DistanceTo(p);
                else return pt.DistanceTo(pt.Near(p1, p2));
            }
            return pt.DistanceTo(pt.Project(p1, p2));
        }
        /// <summary>
        /// A null curve returns pt itself.
        /// </summary>
        public static Point3d GetClosestPointTo(this Point3d pt, Curve cv, bool extend = false) { if (cv != null) return cv.GetClosestPointTo(pt, extend); return pt; }
        public static Point3d ProjectTo(this Point3d pt, Curve cv, bool extend = false) => cv.GetClosestPointTo(pt, extend);
        public static double DistanceTo(this Point3d pt, Curve cv, bool extend = false) => pt.ProjectTo(cv, extend).DistanceTo(pt);
    }
}
