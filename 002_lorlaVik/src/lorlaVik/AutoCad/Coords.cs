/*
 * Provides geometry helpers for ZwCAD points, curves and entities: bounding boxes, extreme-point
 * picks, line and circle intersections, UCS/WCS conversion, point-in-polygon and winding tests,
 * and reading or rewriting the vertices of drawing objects. Most helpers are pure functions on
 * Point3d values. ToUCS, ToWCS, Rot0, TraceBoundary, Get(DBObject) and Set read the UCS from the
 * active document's editor, so they need an open document. Get and Set mirror each other by entity
 * type. Get returns vertex lists that the point helpers can then sort, dedupe, reorder or test.
 * Set writes a point list back into polylines, lines and circles. Polyline2d and Polyline3d
 * vertices are separate database objects, so Set must be given a transaction for those types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


using Path = System.IO.Path;
using Directory = System.IO.Directory;
using Environment = System.Environment;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Stateless apart from the three public static point fields at the end; most members are
    /// extension methods on Point3d, point collections or entities.
    /// </summary>
    public static class Coords
    {
        /// <summary>
        /// Seeds the extents with the first point so the box starts from real data. Adding that
        /// same point again in the loop does not change it. Example: (1,2) and (5,-1) give min
        /// (1,-1) and max (5,2). An empty input returns a default-constructed Extents3d.
        /// </summary>
        public static Extents3d GetExtents3d(this IEnumerable<Point3d> pol)
        {
            var list = pol.ToList();
            var ext = list.Count > 0 ? new Extents3d(list[0], list[0]) : new Extents3d();
            list.ForEach(x => ext.AddPoint(x));
            return ext;
        }

        /// <summary>
        /// Checks X and Y independently with the double Inside helper, using p1 and p2 as the two
        /// opposite corners; Z is ignored.
        /// </summary>
        public static bool InsideRectangle(this Point3d p, Point3d p1, Point3d p2)
        {
            return p.X.Inside(p1.X, p2.X) && p.Y.Inside(p1.Y, p2.Y);
        }
        /// <summary>
        /// When both ends share the same X the comparison is false, so EndPoint is returned.
        /// </summary>
        public static Point3d Left(this Line ln)
        {
            return ln.StartPoint.X < ln.EndPoint.X ? ln.StartPoint : ln.EndPoint;
        }
        /// <summary>
        /// As with Left, equal X values fall through to EndPoint.
        /// </summary>
        public static Point3d Right(this Line ln)
        {
            return ln.StartPoint.X > ln.EndPoint.X ? ln.StartPoint : ln.EndPoint;
        }
        /// <summary>
        /// Delegates to the params overload; for a horizontal line the stable sort keeps StartPoint
        /// first, so StartPoint is returned.
        /// </summary>
        public static Point3d Bottom(this Line ln)
        {
            return Bottom(ln.StartPoint, ln.EndPoint);
        }
        /// <summary>
        /// For a horizontal line the stable sort leaves EndPoint last, so EndPoint is returned.
        /// </summary>
        public static Point3d Top(this Line ln)
        {
            return Top(ln.StartPoint, ln.EndPoint);
        }
        /// <summary>
        /// OrderBy is stable, so among points with equal highest Y the last one passed wins; an
        /// empty array makes Last throw.
        /// </summary>
        public static Point3d Top(params Point3d[] pts)
        {
            return new List<Point3d>(pts).OrderBy(x => x.Y).Last();
        }

        /// <summary>
        /// Among equal lowest Y values the first one passed wins; an empty array makes First throw.
        /// </summary>
        public static Point3d Bottom(params Point3d[] pts)
        {
            return new List<Point3d>(pts).OrderBy(x => x.Y).First();
        }

        /// <summary>
        /// Math.Round here uses its default midpoint rule (round half to even), and dec must lie
        /// within Math.Round's allowed digit range or it throws.
        /// </summary>
        public static Point3d Round(this Point3d pt, int dec)
        {
            return new Point3d(
                Math.Round(pt.X, dec),
                Math.Round(pt.Y, dec),
                Math.Round(pt.Z, dec));

        }
        /// <summary>
        /// Unlike the Point3d overloads below, this one does not keep pt.Z: Z becomes the given z,
        /// which defaults to 0.
        /// </summary>
        public static Point3d MatchX(this Point3d pt, double x, double z = 0)
        {
            return new Point3d(x, pt.Y, z: z);
        }
        public static Point3d MatchY(this Point3d pt, double y, double z = 0)
        {
            return new Point3d(pt.X, y, z: z);
        }
        public static Point3d MatchZ(this Point3d pt, double z = 0)
        {
            return new Point3d(pt.X, pt.Y, z: z);
        }
        /// <summary>
        /// Takes only X from pt1 and keeps pt's own Y and Z.
        /// </summary>
        public static Point3d MatchX(this Point3d pt, Point3d pt1)
        {
            return new Point3d(pt1.X, pt.Y, z: pt.Z);
        }
        public static Point3d MatchY(this Point3d pt, Point3d pt1)
        {
            return new Point3d(pt.X, pt1.Y, z: pt.Z);
        }
        public static Point3d MatchZ(this Point3d pt, Point3d pt1)
        {
            return new Point3d(pt.X, pt.Y, z: pt1.Z);
        }

        /// <summary>
        /// The value -100 marks "not given", in which case the precision comes from the LUPREC
        /// system variable (linear unit precision). Any other value goes straight to Math.Round.
        /// </summary>
        public static Point3d Round1(this Point3d pt, int decimals = -100)
        {
            if (decimals == -100)
                decimals = Sysvar.Int("LUPREC");
            return new Point3d(
                Math.Round(pt.X, decimals),
                Math.Round(pt.Y, decimals),
                Math.Round(pt.Z, decimals));
        }
        /// <summary>
        /// Picks from the points returned by Coordinates. If that sequence is empty, FirstOrDefault
        /// yields the default Point3d (0,0,0) rather than throwing.
        /// </summary>
        public static Point3d MinX(this Curve cv)
        {
            return cv.Coordinates().ToList().OrderBy(x => x.X).FirstOrDefault();
        }
        /// <summary>
        /// Hands the lowest-X coordinate and the curve's two endpoints to Far, which makes the
        /// choice between the endpoints.
        /// </summary>
        public static Point3d MinXLeft(this Curve cv)
        {

            return cv.MinX().Far(cv.StartPoint, cv.EndPoint);
        }
        /// <summary>
        /// Ties keep the first point passed; an empty array returns (0,0,0).
        /// </summary>
        public static Point3d MinX(params Point3d[] pts)
        {
            return pts.OrderBy(x => x.X).FirstOrDefault();
        }
        public static Point3d MinX(this Point3dCollection pts)
        {
            return pts.ToList().OrderBy(x => x.X).FirstOrDefault();
        }
        public static Point3d MinX(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => x.X).FirstOrDefault();
        }
        /// <summary>
        /// Sorting by -X gives descending X while the stable sort still lets the earliest of equal
        /// points win; empty gives (0,0,0).
        /// </summary>
        public static Point3d MaxX(this Curve cv)
        {
            return cv.Coordinates().ToList().OrderBy(x => -x.X).FirstOrDefault();
        }
        /// <summary>
        /// Same pattern as MinXLeft, starting from the highest-X coordinate.
        /// </summary>
        public static Point3d MaxXLeft(this Curve cv)
        {

            return cv.MaxX().Far(cv.StartPoint, cv.EndPoint);
        }
        public static Point3d MaxX(params Point3d[] pts)
        {
            return pts.OrderBy(x => -x.X).FirstOrDefault();
        }
        public static Point3d MaxX(this Point3dCollection pts)
        {
            return pts.ToList().OrderBy(x => -x.X).FirstOrDefault();
        }
        public static Point3d MaxX(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => -x.X).FirstOrDefault();
        }

        /// <summary>
        /// Same result as MinY(params); the lowest Y wins, ties keep the first point, and empty
        /// input gives (0,0,0).
        /// </summary>
        public static Point3d LowerPoint(params Point3d[] pts)
        {
            return pts.OrderBy(x => x.Y).FirstOrDefault();
        }
        public static Point3d LowerPoint(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => x.Y).FirstOrDefault();
        }

        /// <summary>
        /// Same result as MaxY(params): descending Y, first of equal points, (0,0,0) when empty.
        /// </summary>
        public static Point3d HigherPoint(params Point3d[] pts)
        {
            return pts.OrderBy(x => -x.Y).FirstOrDefault();
        }
        public static Point3d HigherPoint(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => -x.Y).FirstOrDefault();
        }

        /// <summary>
        /// Lowest-Y point from Coordinates, with the same empty and tie rules as MinX(Curve).
        /// </summary>
        public static Point3d MinY(this Curve cv)
        {
            return cv.Coordinates().ToList().OrderBy(x => x.Y).FirstOrDefault();
        }
        /// <summary>
        /// Hands the lowest-Y coordinate and the curve's endpoints to Far.
        /// </summary>
        public static Point3d MinYLeft(this Curve cv)
        {

            return cv.MinY().Far(cv.StartPoint, cv.EndPoint);
        }
        public static Point3d MinY(params Point3d[] pts)
        {
            return pts.OrderBy(x => x.Y).FirstOrDefault();
        }
        public static Point3d MinY(this Point3dCollection pts)
        {
            return pts.ToList().OrderBy(x => x.Y).FirstOrDefault();
        }
        public static Point3d MinY(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => x.Y).FirstOrDefault();
        }

        /// <summary>
        /// Converts the collection with ToList, then orders by descending Y; ties keep collection
        /// order.
        /// </summary>
        public static Point3d MaxY(this Point3dCollection pts)
        {
            return pts.ToList().OrderBy(x => -x.Y).FirstOrDefault();
        }

        public static Point3d MaxY(params Point3d[] pts)
        {
            return pts.OrderBy(x => -x.Y).FirstOrDefault();
        }
        public static Point3d MaxY(this Curve cv)
        {
            return cv.Coordinates().ToList().OrderBy(x => -x.Y).FirstOrDefault();
        }
        /// <summary>
        /// Hands the highest-Y coordinate and the curve's endpoints to Far.
        /// </summary>
        public static Point3d MaxYLeft(this Curve cv)
        {

            return cv.MaxY().Far(cv.StartPoint, cv.EndPoint);
        }
        public static Point3d MaxY(this IEnumerable<Point3d> pts)
        {
            return pts.OrderBy(x => -x.Y).FirstOrDefault();
        }

        /// <summary>
        /// Builds a full circle of radius r around pt in a plane parallel to world XY as an
        /// elliptical arc with equal radii. It intersects that circle with the unbounded line
        /// through p1 and p2. The result can hold zero, one or two points, and may be null when
        /// they do not meet, as the null check in the next method expects.
        /// </summary>
        public static Point3d[] Intersect(Point3d pt, double r, Point3d p1, Point3d p2)
        {
            var ln1 = new Line3d(p1, p2);
            var ea = new EllipticalArc3d(pt, Vector3d.XAxis, Vector3d.YAxis, r, r);

            return ea.IntersectWith(ln1);
        }
        /// <summary>
        /// Intersects the two unbounded lines through p1-p2 and p3-p4, so the hit may lie outside
        /// both segments. Parallel or skew lines give a null result. In that case the four points
        /// are printed through EDs.Princ and an exception is thrown. Otherwise only the first
        /// intersection point is returned.
        /// </summary>
        public static Point3d Intersect(this Point3d p1, Point3d p2, Point3d p3, Point3d p4)
        {
            var ln1 = new Line3d(p1, p2);
            var ln2 = new Line3d(p3, p4);
            var inter = ln1.IntersectWith(ln2);
            if (inter == null)
            {
                EDs.Princ($"Exception: Intersect p1/p2/p3/p4={p1.ToXY(p2, p3, p4)}", "");
                throw new System.Exception("Intersect: Cannot find intersect");
            }
            return inter[0];
        }
        /// <summary>
        /// Builds a vertical line at the given x; the 1000 offset only sets a direction, since
        /// Line3d is unbounded. Example: p1 (0,0), p2 (10,10), x 4 gives (4,4). Points with nonzero
        /// Z may yield skew lines and the exception from Intersect.
        /// </summary>
        public static Point3d IntersectX(Point3d p1, Point3d p2, double x)
        {
            var pu = new Point3d(x, p1.Y, 0);
            var pu1 = new Point3d(x, p1.Y + 1000, 0);
            return Intersect(p1, p2, pu, pu1);
        }
        /// <summary>
        /// Builds a horizontal line at height y. Its starting X is arbitrary because the line is
        /// unbounded, so the result is the point on p1-p2 whose Y equals y.
        /// </summary>
        public static Point3d IntersectY(Point3d p1, Point3d p2, double y)
        {
            var pu = new Point3d(p1.Y, y, 0);
            var pu1 = new Point3d(p1.Y + 1000, y, 0);
            return Intersect(p1, p2, pu, pu1);
        }
        /// <summary>
        /// Returns, in radians, the angle that the current UCS X axis makes when projected onto a
        /// default Plane, the world XY plane through the origin.
        /// </summary>
        public static double Rot0()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            CoordinateSystem3d cs = ed.CurrentUserCoordinateSystem.CoordinateSystem3d;

            return cs.Xaxis.AngleOnPlane(new Plane());
        }

        /// <summary>
        /// Returns a closed five-point ring that repeats min at the end: lower-left, upper-left,
        /// upper-right, lower-right, back to lower-left when min and max are true corners.
        /// </summary>
        public static Point2dCollection FromRectang(Point3d min, Point3d max)
        {
            var pts = new Point2dCollection();
            pts.Add(min.To2d());
            pts.Add(new Point2d(min.X, max.Y));
            pts.Add(max.To2d());
            pts.Add(new Point2d(max.X, min.Y));
            pts.Add(min.To2d());
            return pts;
        }
        /// <summary>
        /// Returns whichever of p1 and p2 is closer to givenpt; a tie keeps p1.
        /// </summary>
        public static Point3d Near1(this Point3d givenpt, Point3d p1, Point3d p2)
        {
            var left = p1;
            if (p2.DistanceTo(givenpt) < p1.DistanceTo(givenpt))
                left = p2;
            return left;
        }
        /// <summary>
        /// Returns whichever of p1 and p2 is farther from givenpt; a tie keeps p1.
        /// </summary>
        public static Point3d Far1(this Point3d givenpt, Point3d p1, Point3d p2)
        {
            var far = p1;
            if (p2.DistanceTo(givenpt) > p1.DistanceTo(givenpt))
                far = p2;
            return far;
        }
        /// <summary>
        /// VIEWCTR holds the view centre in UCS coordinates, so it is passed through ToWCS.
        /// </summary>
        public static Point3d ViewCtrWCS()
        {
            return ToWCS(Sysvar.Point3d("VIEWCTR"));
        }

        /// <summary>
        /// Expects a WCS point and converts it into the current UCS before calling the editor's
        /// boundary trace. Of the traced objects, only the last one is returned; the others in the
        /// collection are not passed back. When nothing is found, the result is null.
        /// </summary>
        public static DBObject TraceBoundary(this Point3d WCS_pt, Editor ed)
        {
            var bs = new DBObjectCollection();

            // NOMUTT is switched on around the trace to suppress command messages. It is then set
            // back to 0, not to whatever value it held before.
            Sysvar.Set("NOMUTT", 1);
            bs = ed.TraceBoundary(WCS_pt.TransformBy(ed.CurrentUserCoordinateSystem.Inverse()), false);
            Sysvar.Set("NOMUTT", 0);

            if (bs.Count > 0)
                return bs[bs.Count - 1];
            return null;
        }

        /// <summary>
        /// Converts with ToList and uses the List overload.
        /// </summary>
        public static bool IsClockwise(this Point3dCollection pts)
        {
            return IsClockwise(pts.ToList());
        }
        /// <summary>
        /// Computes twice the signed area with a trapezoid (shoelace) sum. Every Y is offset by the
        /// first point's Y, which keeps the terms small without changing the result. A positive sum
        /// means clockwise. Example: (0,0),(0,1),(1,1),(1,0) sums to 2, so the result is true. A
        /// ring that repeats its first point still works, because the closing term is then zero.
        /// Fewer than two points return true.
        /// </summary>
        public static bool IsClockwise(this List<Point3d> pts)
        {
            if (pts.Count < 2) return true;
            double area = 0;

            for (int i = 0; i < pts.Count - 1; i++)
                area += (pts[i + 1].X - pts[i].X) * (pts[i + 1].Y + pts[i].Y - 2 * pts[0].Y);

            // Adds the closing edge from the last point back to the first, so open point lists are
            // treated as closed polygons.
            area += (pts[0].X - pts[pts.Count - 1].X) * (pts[0].Y + pts[pts.Count - 1].Y - 2 * pts[0].Y);
            return area > 0;
        }

        /// <summary>
        /// Plain negation of Inside, so a point exactly on an edge gets whichever answer Inside
        /// gives.
        /// </summary>
        public static bool Outside(this Point3d testPoint, Point3dCollection polygon)
        {
            return !testPoint.Inside(polygon);
        }

        public static bool Outside(this Point3d testPoint, IEnumerable<Point3d> polygon)
        {
            return !testPoint.Inside(polygon);
        }

        /// <summary>
        /// Even-odd ray casting in XY (Z is ignored). Each edge from point j to point i that
        /// straddles the test point's Y toggles the result when the edge's X at that height lies
        /// left of the test point. Example: square (0,0),(4,0),(4,4),(0,4) and point (1,2); only
        /// edge (0,4)-(0,0) qualifies at x=0, so the result is true. An empty polygon gives false.
        /// </summary>
        public static bool Inside(this Point3d testPoint, Point3dCollection polygon)
        {
            bool c = false;

            int j = polygon.Count - 1;
            for (var i = 0; i < polygon.Count; i++)
            {

                // One end must be strictly below and the other at or above testPoint.Y. This
                // guarantees the two Y values differ before the division, and it counts a vertex
                // lying exactly on the ray only once.
                if (((polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y) ||
                    (polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)) &&
                  (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) *
                  (polygon[j].X - polygon[i].X) < testPoint.X))
                {
                    c = !c;
                }
                // j trails i by one, so the first pass tests the closing edge from the last point
                // to the first; a repeated closing point only adds a zero-length edge that never
                // straddles.
                j = i;
            }
            return c;
        }
        /// <summary>
        /// Copies to an array and uses the params overload, which applies the same crossing test.
        /// </summary>
        public static bool Inside(this Point3d testPoint, IEnumerable<Point3d> polygon)
        {
            return testPoint.Inside(polygon.ToArray());
        }

        public static bool Inside(this Point3d testPoint, params Point3d[] polygon)
        {
            bool c = false;

            int j = polygon.Length - 1;
            for (var i = 0; i < polygon.Length; i++)
            {

                if (((polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y) ||
                    (polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)) &&
                  (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) *
                  (polygon[j].X - polygon[i].X) < testPoint.X))
                {
                    c = !c;
                }
                j = i;
            }
            return c;
        }
        /// <summary>
        /// Same even-odd crossing test as Inside on a Point3dCollection.
        /// </summary>
        public static bool InsideP(this Point3d testPoint, Point3dCollection polygon)
        {
            bool c = false;

            int j = polygon.Count - 1;
            for (var i = 0; i < polygon.Count; i++)
            {

                if (((polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y) ||
                    (polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y)) &&
                  (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) *
                  (polygon[j].X - polygon[i].X) < testPoint.X))
                {
                    c = !c;
                }
                j = i;
            }
            return c;
        }
        /// <summary>
        /// CurrentUserCoordinateSystem maps UCS to WCS, so its inverse takes a WCS point into the
        /// current UCS.
        /// </summary>
        public static Point3d ToUCS(Point3d p)
        {
            return p.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());
        }

        /// <summary>
        /// Applies the UCS-to-WCS matrix, so the input is read as a UCS point.
        /// </summary>
        public static Point3d ToWCS(Point3d p)
        {
            Matrix3d m = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            return p.TransformBy(m);
        }

        /// <summary>
        /// Replaces each element in place; null or empty collections are left untouched.
        /// </summary>
        public static void ToUCS(ref Point3dCollection pts)
        {
            if (pts != null && pts.Count > 0)
                for (int i = 0; i < pts.Count; i++)
                    pts[i] = ToUCS(pts[i]);
        }

        public static void ToWCS(ref Point3dCollection pts)
        {
            if (pts != null && pts.Count > 0)
                for (int i = 0; i < pts.Count; i++)
                    pts[i] = ToWCS(pts[i]);
        }

        /// <summary>
        /// Collections that are null or hold fewer than two points come back as the same instance.
        /// Longer ones are copied in reverse order into a new collection, and the input is left
        /// unchanged.
        /// </summary>
        public static Point3dCollection Reverse(Point3dCollection pts)
        {
            Point3dCollection p = pts;
            if (pts != null && pts.Count > 1)
            {
                p = new Point3dCollection();
                for (int i = pts.Count - 1; i >= 0; i--)
                    p.Add(pts[i]);
            }
            return p;
        }
        /// <summary>
        /// Points the caller's variable at the reversed copy; other references to the old
        /// collection still see the original order.
        /// </summary>
        public static void Reverse(ref Point3dCollection pts)
        {
            pts = Reverse(pts);
        }

        /// <summary>
        /// Takes the directions from pcenter to each point (0 to 2π) and folds their difference
        /// into 0 to π, the smaller angle between them. Example: 350° and 10° differ by 340°, which
        /// folds to 20°.
        /// </summary>
        public static double InternalAngle(this Point3d pt1, Point3d pcenter, Point3d pt2)
        {
            double ang_1 = Angle2d(pcenter, pt1);
            double ang_2 = Angle2d(pcenter, pt2);
            double angle = Math.Abs(ang_1 - ang_2);
            if (angle > Math.PI) angle = 2 * Math.PI - angle;
            return angle;
        }

        /// <summary>
        ///midpoint of 2 points
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Point3d MidPoint(Point3d p1, Point3d p2)
        {
            // Z is always set to 0 rather than averaged.
            return new Point3d((p1.X + p2.X) * .5, (p1.Y + p2.Y) * .5, 0);
        }
        /// <summary>
        /// midpoint of a curve
        /// </summary>
        /// <param name="ln"></param>
        /// <returns></returns>
        public static Point3d MidPoint(Curve ln)
        {
            // Uses only the two endpoints. For an arc this is the chord midpoint, and for a closed
            // curve it is the start point itself.
            return MidPoint(ln.StartPoint, ln.EndPoint);
        }

        /// <summary>
        /// midpoint of an extends
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Point3d MidPoint(this Extents3d ext)
        {
            // Centre of the box in XY with Z forced to 0.
            return new Point3d(.5 * (ext.MaxPoint.X + ext.MinPoint.X), .5 * (ext.MaxPoint.Y + ext.MinPoint.Y), 0);
        }

        /// <summary>
        /// center point of the object with the given id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Point3d CenterPoint(ObjectId id)
        {
            // Opens the object in its own transaction on the working database, so it can be called
            // outside any caller transaction.
            Point3d p = Point3d.Origin;
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                p = CenterPoint(tr.GetObject(id, OpenMode.ForRead));
                tr.Commit();
            }
            return p;
        }
        /// <summary>
        /// center point of a DBObject
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static Point3d CenterPoint(DBObject d)
        {
            // The object must be an Entity with bounds: a non-entity makes the cast null, and an
            // entity without bounds makes Bounds.Value throw.
            return MidPoint((d as Entity).Bounds.Value);
        }

        /// <summary>
        /// polar
        /// </summary>
        /// <param name="basepoint"></param>
        /// <param name="angle"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static Point3d Polar(Point3d basepoint, double angle, double distance)
        {
            // Angle is in radians from +X and Z is copied from the base point. Example: base
            // (1,1), angle π/2, distance 2 gives (1,3).
            Point3d Test = new Point3d(basepoint.X + distance * Math.Cos(angle), basepoint.Y + distance * Math.Sin(angle), basepoint.Z);
            return Test;
        }
        /// <summary>
        /// Moves from basepoint along the XY direction pointing from pt1 to pt2.
        /// </summary>
        public static Point3d Polar(Point3d basepoint, Point3d pt1, Point3d pt2, double distance)
        {
            return Polar(basepoint, Angle2d(pt1, pt2), distance);
        }

        /// <summary>
        /// Moves from pt1 toward pt2 by distance; this is not the distance between them.
        /// </summary>
        public static Point3d Polar(Point3d pt1, Point3d pt2, double distance)
        {
            return Polar(pt1, pt1, pt2, distance);
        }

        /// <summary>
        /// Planar vector with Z 0, built with the same cosine/sine formula as Polar.
        /// </summary>
        public static Vector3d VectorPolar(double angle, double distance)
        {
            Vector3d Test = new Vector3d(distance * Math.Cos(angle), distance * Math.Sin(angle), 0);
            return Test;
        }
        public static Vector3d VectorPolar(Point3d pt1, Point3d pt2, double distance)
        {
            return VectorPolar(Angle2d(pt1, pt2), distance);
        }

        /// <summary>
        /// compute angle of a vector
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public static double Angle2d(this Point3d pt1, Point3d pt2)
        {
            // Vector2d.Angle measures from +X counter-clockwise in the range 0 to 2π; Z
            // differences are dropped.
            var v = new Vector2d(pt2.X - pt1.X, pt2.Y - pt1.Y);
            return v.Angle;
        }

        /// <summary>
        /// Horizontal distance only; the difference in Z is ignored.
        /// </summary>
        public static double Dist2d(Point3d pt1, Point3d pt2)
        {
            var v = new Vector2d(pt2.X - pt1.X, pt2.Y - pt1.Y);
            return v.Length;
        }

        /// <summary>
        /// convert a Point3d to Point3d with Z = 0
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d To2d(Point3d pt)
        {
            return new Point3d(pt.X, pt.Y, 0);
        }

        /// <summary>
        /// Drops Z from each point and keeps their order.
        /// </summary>
        public static Point2dCollection To2dCollection(this Point3dCollection pts)
        {
            var pl = new Point2dCollection();
            foreach (Point3d pt in pts) pl.Add(new Point2d(pt.X, pt.Y));
            return pl;
        }
        /// <summary>
        /// get vertexes of a objectid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Point3dCollection Get(ObjectId id)
        {
            // Starts empty so that a null object yields an empty collection.
            Point3dCollection pts = new Point3dCollection();
            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                if (obj != null)
                    pts = Get(obj);
                tr.Commit();
            }
            return pts;
        }
        /// <summary>
        /// get vertexes of a DBObject
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Point3dCollection Get(DBObject obj)
        {
            // Reads the current UCS up front. Only the generic Entity fallback uses it, but every
            // call therefore needs an active document.
            var m = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            var pts = new Point3dCollection();
            if (obj == null) return pts;

            // Lightweight polyline vertices come from GetPoint3dAt. A closed polyline gets its
            // first vertex appended again, so the list forms a ring.
            var p12 = obj as Polyline;
            if (p12 != null)
            {
                int num = p12.NumberOfVertices;
                //add vertexes
                for (int i = 0; i < num; i++)
                {
                    Point3d p = p12.GetPoint3dAt(i);
                    pts.Add(p);
                }

                if (p12.Closed) pts.Add(pts[0]);
                return pts;
            }

            var p2d = obj as Polyline2d;
            if (p2d != null)
            {
                // A database-resident 2D polyline stores vertices as separate objects, so they are
                // read by id in a transaction started on the polyline's own database.
                if (obj.ObjectId != ObjectId.Null)
                {
                    var id = obj.ObjectId;
                    using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId vId in p2d)
                        {
                            var ver = tr.GetObject(vId, OpenMode.ForRead) as Vertex2d;
                            if (ver != null)
                            {
                                pts.Add(ver.Position);
                            }
                        }
                        if (p2d.Closed) pts.Add(pts[0]);
                        tr.Commit();
                    }
                }
                else
                {
                    // For an object not in a database, a clone is passed to ToDatabase and
                    // converted with ConvertFrom into a lightweight Polyline. That polyline is
                    // read through the branch above, and the clone's id is then passed to Delete.
                    // The caller's object is not touched.
                    var nl = new Polyline();
                    p2d = p2d.Clone() as Polyline2d;
                    var newid = p2d.ToDatabase();
                    nl.ConvertFrom(p2d, false);
                    pts = Get(nl);
                    newid.Delete();
                }
                return pts;
            }

            var p3d = obj as Polyline3d;
            if (p3d != null)
            {
                if (obj.ObjectId != ObjectId.Null)
                {
                    var id = obj.ObjectId;
                    using (Transaction tr = id.Database.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId vId in p3d)
                        {
                            // The direct cast throws rather than returning null when a vertex is
                            // of another type, unlike the as-cast in the 2D branch.
                            var ver = (PolylineVertex3d)tr.GetObject(vId, OpenMode.ForRead);
                            if (ver != null)
                            {
                                pts.Add(ver.Position);
                            }
                        }
                        if (p3d.Closed) pts.Add(pts[0]);
                        tr.Commit();
                    }
                }
                else
                {
                    // Same clone-convert-read-delete path as for an unsaved Polyline2d.
                    var nl = new Polyline();
                    p3d = p3d.Clone() as Polyline3d;
                    var newid = p3d.ToDatabase();
                    nl.ConvertFrom(p3d, false);
                    pts = Get(nl);
                    newid.Delete();
                }
                return pts;
            }
            //end 3d polylines

            var arc = obj as Arc;
            // Arcs, lines, circles, blocks, points and texts each give only their defining points,
            // not sampled geometry: two ends or a single position.
            if (arc != null)
            {
                pts.Add(arc.StartPoint);
                pts.Add(arc.EndPoint);
            }
            else
            {
                var ln = obj as Line;
                if (ln != null)
                {
                    pts.Add(ln.StartPoint);
                    pts.Add(ln.EndPoint);
                }
                else
                {
                    var c = obj as Circle;
                    if (c != null)
                    {
                        pts.Add(c.Center);
                    }
                    else
                    {
                        var bl = obj as BlockReference;
                        if (bl != null)
                        {
                            pts.Add(bl.Position);
                        }
                        else
                        {
                            var pt = obj as DBPoint;
                            if (pt != null)
                            {
                                pts.Add(pt.Position);
                            }
                            else
                            {
                                var t = obj as DBText;
                                if (t != null)
                                {
                                    // BasePoint is an extension defined elsewhere that supplies
                                    // the text's point.
                                    pts.Add(t.BasePoint());
                                }
                                else
                                {
                                    var mt = obj as MText;
                                    if (mt != null)
                                    {
                                        pts.Add(mt.Location);
                                    }
                                    else
                                    {
                                        var s = obj as Spline;
                                        if (s != null)
                                        {
                                            // Only fit points are read, so a spline defined purely
                                            // by control points gives an empty list.
                                            for (int i = 0; i < s.NumFitPoints; i++)
                                                pts.Add(s.GetFitPointAt(i));
                                        }
                                        else
                                        {
                                            var r = obj as Region;
                                            if (r != null)
                                            {
                                                //explode the bugger
                                                var objs = new DBObjectCollection();
                                                // Exploding the region yields curves. Their points
                                                // are gathered recursively through Get, and a point
                                                // already in the list is not added a second time.
                                                r.Explode(objs);
                                                foreach (var l in objs)
                                                {
                                                    var ll = l as Curve;
                                                    if (ll != null)
                                                    {
                                                        foreach (Point3d pu in Get(ll))
                                                        {
                                                            if (!pts.Contains(pu)) pts.Add(pu);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                var line = obj as Mline;
                                                if (line != null)
                                                {
                                                    for (int i = 0; i < line.NumberOfVertices; i++)
                                                        pts.Add(line.VertexAt(i));
                                                }
                                                else
                                                {
                                                    var entity = obj as Entity;
                                                    if (entity != null)
                                                    {
                                                        // Any other entity is represented by its extents
                                                        // box. The box is taken into the current UCS, unlike
                                                        // the other branches, and returned as a closed
                                                        // five-point ring. The two built corners get Z 0.
                                                        Extents3d ext = entity.GeometricExtents;
                                                        ext.TransformBy(m.Inverse());
                                                        Point3d pt1 = ext.MinPoint;
                                                        Point3d pt2 = ext.MaxPoint;
                                                        //now add the boundary points
                                                        pts.Add(pt1);
                                                        pts.Add(new Point3d(pt1.X, pt2.Y, 0));
                                                        pts.Add(pt2);
                                                        pts.Add(new Point3d(pt2.X, pt1.Y, 0));
                                                        pts.Add(pt1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pts;
        }
        /// <summary>
        /// set the vertexes of a dbobject
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="tr"></param>
        /// <param name="pts"></param>
        public static void Set(this DBObject obj, Transaction tr, params Point3d[] pts)
        {
            // Packs the points into a collection and calls the main Set with the given
            // transaction.
            var col = new Point3dCollection();
            col.Add(pts);
            obj.Set(col, tr);
        }
        public static void Set(this DBObject obj, IEnumerable<Point3d> pts)
        {
            var col = new Point3dCollection();
            col.Add(pts);
            // Passes a null transaction, so only the Polyline, Line and Circle branches of the
            // main Set can run without one.
            obj.Set(col, null);
        }

        public static void Set(this DBObject obj, Transaction tr, IEnumerable<Point3d> pts)
        {
            var col = new Point3dCollection();
            col.Add(pts);
            obj.Set(col, tr);
        }
        /// <summary>
        ///  set the vertexes of a dbobject pointer
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="pts"></param>
        /// <param name="tr"></param>
        public static void Set(this DBObject obj, Point3dCollection pts, Transaction tr = null)
        {
            // Used only by the generic Entity branch below.
            var m = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

            try
            {
                // A resident object is upgraded to write mode. ZwCAD exceptions from this, for
                // example when it is already open for write, are swallowed.
                if (obj.ObjectId != ObjectId.Null)
                    obj.UpgradeOpen();
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
            }
            var p2 = obj as Polyline;
            if (p2 != null)
            {
                // Existing vertices are overwritten with the new X and Y, so Z is dropped and the
                // existing bulges and widths stay as they are. The polyline is then trimmed or
                // extended to match the point count.
                int num = p2.NumberOfVertices;
                //add vertexes
                for (int i = 0; i < Math.Min(num, pts.Count); i++)
                    p2.SetPointAt(i, new Point2d(pts[i].X, pts[i].Y));

                if (num > pts.Count)
                {
                    // Every removal uses index pts.Count because each one shifts the later
                    // vertices down. Example: 5 vertices and 3 points remove index 3 twice.
                    for (int i = pts.Count; i < num; i++)
                        p2.RemoveVertexAt(pts.Count);
                }
                else
                {
                    // New vertices get zero bulge and zero widths.
                    for (int i = num; i < pts.Count; i++)
                        p2.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, 0, 0);
                }
                return;
            }
            var p2d = obj as Polyline2d;
            if (p2d != null)
            {
                // Vertex ids are collected first, so the vertex list is not changed while it is
                // being enumerated.
                var ids = new ObjectIdCollection();
                foreach (ObjectId vId in p2d)
                {
                    ids.Add(vId);
                }
                for (int i = 0; i < Math.Min(ids.Count, pts.Count); i++)
                {
                    // Opens each vertex for write, skipping erased ones and forcing the open on
                    // locked layers; this and the following steps need a non-null transaction.
                    var ver = tr.GetObject(ids[i], OpenMode.ForWrite, false, true) as Vertex2d;
                    ver.Position = pts[i];
                }

                if (pts.Count > ids.Count)
                {
                    for (int i = ids.Count; i < pts.Count; i++)
                    {
                        // New vertices get zero widths, bulge and tangent. Each is appended to the
                        // polyline before being registered with the transaction.
                        var n = new Vertex2d(pts[i], 0, 0, 0, 0);
                        p2d.AppendVertex(n);
                        tr.AddNewlyCreatedDBObject(n, true);
                    }
                }
                else
                {
                    // Surplus vertices are erased rather than removed by index.
                    for (int i = pts.Count; i < ids.Count; i++)
                    {
                        (tr.GetObject(ids[i], OpenMode.ForWrite, false, true) as Vertex2d).Erase(true);
                    }
                }
                return;
            }

            var p3d = obj as Polyline3d;
            if (p3d != null)
            {
                var ids = new ObjectIdCollection();
                foreach (ObjectId vId in p3d)
                {
                    ids.Add(vId);
                }
                for (int i = 0; i < Math.Min(ids.Count, pts.Count); i++)
                {
                    // Same reposition-then-grow-or-erase pattern as the 2D case, using 3D
                    // vertices.
                    var ver = (PolylineVertex3d)tr.GetObject(ids[i], OpenMode.ForWrite, false, true);
                    ver.Position = pts[i];
                }

                if (ids.Count > pts.Count)
                {
                    for (int i = pts.Count; i < ids.Count; i++)
                    {
                        ((PolylineVertex3d)tr.GetObject(ids[i], OpenMode.ForWrite, false, true)).Erase(true);
                    }
                }
                else
                {
                    //add verticies, then position
                    for (int i = ids.Count; i < pts.Count; i++)
                    {
                        // Appended vertices must be registered with the transaction so they are
                        // committed with it.
                        var n = new PolylineVertex3d(pts[i]);
                        p3d.AppendVertex(n);
                        tr.AddNewlyCreatedDBObject(n, true);
                    }
                }
                return;
            }
            //end 3d polylines

            var ln = obj as Line;
            if (ln != null)
            {
                // Needs at least two points; any points after the second are ignored.
                ln.StartPoint = pts[0];
                ln.EndPoint = pts[1];
                return;
            }
            var c = obj as Circle;
            if (c != null)
            {
                // Only the centre moves and the radius is kept.
                c.Center = pts[0];
                return;
            }
            var entity = obj as Entity;
            if (entity != null)
            {
                Extents3d ext = entity.GeometricExtents;
                ext.TransformBy(m);
                Point3d pt1 = ext.MinPoint;
                Point3d pt2 = ext.MaxPoint;
                //now add the boundary points

                pts.Add(pt1);
                pts.Add(new Point3d(pt1.X, pt2.Y, 0));
                pts.Add(pt2);
                pts.Add(new Point3d(pt2.X, pt1.Y, 0));
                pts.Add(pt1);
            }
        }
        /// <summary>
        /// offset points from curve
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static Point3dCollection GetOffsetVertexs(Curve c)
        {
            var iputs = new Point3dCollection();
            // Samples the curve at every whole-number parameter from 0 up to the end parameter.
            // For polylines those are the vertices: an open four-vertex polyline with end
            // parameter 3 gives points at 0, 1, 2 and 3. Parameters the curve rejects are skipped
            // silently.
            double curveStart = c.GetParameterAtPoint(c.StartPoint);
            double curveEnd = c.GetParameterAtPoint(c.EndPoint);
            for (int i = 0; i <= curveEnd; i++)
            {
                try
                {
                    iputs.Add(c.GetPointAtParameter(i));
                }
                catch { }
            }
            return iputs;
        }
        /// <summary>
        /// Keeps the first occurrence of each point in input order, using the equality that
        /// Point3dCollection.Contains applies; the cost is quadratic in the point count.
        /// </summary>
        public static Point3dCollection RemoveDuplicate(Point3dCollection inpts)
        {
            Point3dCollection outpts = new Point3dCollection();
            foreach (Point3d p in inpts)
            {
                if (!outpts.Contains(p)) outpts.Add(p);
            }
            return outpts;
        }
        /// <summary>
        /// Compares rounded copies but returns the original points. Example with dec 2: (1.004,0,0)
        /// and (1.001,0,0) both round to (1,0,0), so only the first is kept. outpts1 holds the
        /// rounded keys and outpts holds what is returned.
        /// </summary>
        public static Point3dCollection RemoveDuplicate(this Point3dCollection inpts, int dec)
        {
            Point3dCollection outpts = new Point3dCollection();
            Point3dCollection outpts1 = new Point3dCollection();

            foreach (Point3d p in inpts)
            {
                if (!outpts1.Contains(p.Round(dec)))
                {
                    outpts1.Add(p.Round(dec));
                    outpts.Add(p);
                }
            }
            return outpts;
        }
        /// <summary>
        /// Appends only points not already present. Because pts grows during the loop, duplicates
        /// within inpts are skipped as well.
        /// </summary>
        public static void AddRange(this Point3dCollection pts, Point3dCollection inpts)
        {
            if (inpts.Count > 0)
            {
                foreach (Point3d p in inpts)
                {
                    if (!pts.Contains(p)) pts.Add(p);
                }
            }
        }

        /// <summary>
        /// Builds a nearest-neighbour chain. It starts from bspt, repeatedly takes the copied point
        /// closest to the last one chosen, and removes it. bspt itself is not added unless it is
        /// one of the inputs. The input collection is copied first so it is left unchanged.
        /// </summary>
        public static Point3dCollection NearContinuous(this Point3dCollection inpts, Point3d bspt)
        {
            var pts = new Point3dCollection();
            var inpts2 = new Point3dCollection();
            foreach (Point3d p in inpts)
            {
                inpts2.Add(p);
            }
            var tpt = bspt;
            while (inpts2.Count > 0)
            {
                var near = Sorts.NearestPoint(tpt, inpts2);
                pts.Add(near);
                tpt = near;
                // Removing the picked point ensures it cannot be chosen again, and the loop ends
                // once every copied point has been used.
                inpts2.Remove(near);
            }
            return pts;
        }

        /// <summary>
        /// Keeps the existing cyclic order but rotates it to start at the point nearest bspt.
        /// Example: A,B,C,D with C nearest gives C,D,A,B.
        /// </summary>
        public static Point3dCollection NearContinuousOnCurve(this Point3dCollection inpts, Point3d bspt)
        {
            var pts = new Point3dCollection();
            var inpts2 = new Point3dCollection();
            foreach (Point3d p in inpts)
            {
                inpts2.Add(p);
            }
            var nearest = Sorts.NearestPoint(bspt, inpts2);
            int index = inpts2.IndexOf(nearest);
            for (int i = index; i < inpts2.Count; i++)
            {
                pts.Add(inpts2[i]);
            }
            for (int i = 0; i < index; i++)
            {
                pts.Add(inpts2[i]);
            }
            return pts;
        }

        /// <summary>
        /// Public static fields that are not readonly, so any code can reassign them. This one uses
        /// double.MinValue for both X and Y.
        /// </summary>
        public static Point3d Absolute = new Point3d(double.MinValue, double.MinValue, 0);

        /// <summary>
        /// double.MinValue in X only; Y and Z are 0.
        /// </summary>
        public static Point3d AbsoluteX = new Point3d(double.MinValue, 0, 0);

        /// <summary>
        /// double.MinValue in Y only; X and Z are 0.
        /// </summary>
        public static Point3d AbsoluteY = new Point3d(0, double.MinValue, 0);

        /// <summary>
        /// Expects at least one point; the index is out of range on an empty collection.
        /// </summary>
        public static Point3d Last(Point3dCollection pts)
        {
            return pts[pts.Count - 1];
        }
    }
}
