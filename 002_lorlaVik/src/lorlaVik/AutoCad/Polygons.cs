/*
 * Converts between ZwCAD geometry (points, extents, curves, polylines, regions) and
 * NetTopologySuite polygons, and runs polygon work such as union, buffer, convex hull and bounding
 * rectangles in NTS. Each conversion into NTS drops Z and works in the XY plane. Point lists
 * become polygons through ToPolygon, which closes the ring. Polygons go back to CAD through
 * ToPolyline, which first cleans the points with StraightPoints. The simplification and rectangle
 * routines read the exterior ring as a sequence of edges via GetOutsideLines and rebuild point
 * lists from those edges.
 */
using lorlaVik.AutoCad.BaseObject;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class Polygons
    {
        /// <summary>
        /// Walks the exterior edges and, for each edge shorter than the average, tries to replace
        /// it by the point where its two neighbours meet when extended. The replacement is accepted
        /// only if that point lies close to both neighbours. The limit is half a neighbour's length
        /// when the neighbours' Normal vectors are perpendicular within tol, and 0.35 otherwise.
        /// Example: a 1-unit chamfer between two perpendicular 10-unit edges is accepted if MinDist
        /// stays under 5 on each side. It then collapses into a single corner point.
        /// </summary>
        public static Polygon SimplePenpercularPolygon(this Polygon pol, double tol = 1e-5, double straight = 0.001)
        {
            var result = new List<Point3d>();
            // Edges no longer than tol are dropped before averaging, so near-zero segments do not
            // lower the threshold; if none remain, Average throws on the empty sequence.
            var lines = pol.GetOutsideLines(tol).Where(x => x.Length > tol).ToList();
            var avgLength = lines.Average(x => x.Length);
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Length < avgLength)
                {
                    // Indices wrap around so the first and last edges treat the ring as closed.
                    var prev = i == 0 ? lines.Last() : lines[i - 1];
                    var next = i == lines.Count - 1 ? lines.First() : lines[i + 1];

                    // Parallel neighbours have no intersection; the short edge then adds no
                    // points, and only the neighbours' own endpoints remain.
                    if (!prev.CrossP(next, Intersect.ExtendBoth))
                        continue;

                    var pt1 = prev.Cross(next, Intersect.ExtendBoth);
                    var scale = prev.Normal.IsPerpendicularTo(next.Normal,new Tolerance(tol,tol)) ? 0.5 : 0.35;
                    if (pt1.MinDist(prev.StartPoint, prev.EndPoint) < scale * prev.Length && 
                        pt1.MinDist(next.StartPoint, next.EndPoint) < scale * next.Length)
                    {
                        result.Add(pt1);
                        continue;
                    }
                }

                // Both endpoints are added; the endpoint shared with the next edge appears twice
                // and is collapsed later by RemoveDuplicate.
                result.Add(new Point3d[] { lines[i].StartPoint, lines[i].EndPoint });
            }

            // Duplicates are removed before near-straight points so the straightness test sees
            // distinct vertices; ToPolygon then closes the ring.
            return result.RemoveDuplicate(tol).RemoveStraight(straight).ToPolygon();
        }
        /// <summary>
        /// Takes the convex hull, then for every hull edge, longest first, shrinks and regrows the
        /// hull by 2, 1.5, 1 and 0.5 times that edge's length. It keeps each result whose area
        /// exceeds the hull's, so it can return up to four polygons per edge. The list is empty
        /// when the hull is not a Polygon, as happens for point-like or collinear input.
        /// </summary>
        public static List<Polygon> MinSimplePolygon(this Polygon _pol)
        {
            var n = ( _pol.ConvexHull() as Polygon);
            if (n == null) return new List<Polygon>();
            var lines = 
                GetOutsideLines(n, 1e-10).OrderBy(x => -x.Length).ToList();
            var result = new List<Polygon>();
            
            foreach (var ln in lines)
            {
                
                // Exceptions thrown by GetOffset are not caught here or in TryOffsetInThenOut and
                // reach the caller.
                var pol2 = n.TryOffsetInThenOut(ln.Length, 2);
                if(pol2 !=null)result.Add(pol2);
                var pol2_5 = n.TryOffsetInThenOut(ln.Length, 1.5);
                if (pol2_5 != null) result.Add(pol2_5);
                var pol3 = n.TryOffsetInThenOut(ln.Length, 1);
                if (pol3 != null) result.Add(pol3);
                var pol4 = n.TryOffsetInThenOut(ln.Length, 0.5);
                if (pol4 != null) result.Add(pol4);
            }

            return result;
        }

        /// <summary>
        /// A negative offset erodes the polygon and the positive offset grows it back with mitred
        /// corners. For Length 10 and scale 2 that means shrinking by 20 and then growing by 20.
        /// The result is returned only when its area is strictly larger than the input's; otherwise
        /// the method returns null.
        /// </summary>
        private static Polygon TryOffsetInThenOut(this Polygon pol, double Length, double scale)
        {
            var outGeo = pol.GetOffset(-scale * Length);
            if (outGeo != null)
            {
                var k = outGeo.GetOffset(scale * Length);
                if (k != null && k.Area > pol.Area) return k;
            }

            return null;
        }

        /// <summary>
        /// For each hull edge, the method rotates the hull about the edge's start so the edge lies
        /// along X. It takes the axis-aligned extents of the rotated points, keeps the
        /// smallest-area box, and rotates its corners back. The closing duplicate point in
        /// Coordinates does not change the extents.
        /// </summary>
        public static Polygon MinRectangle(this Polygon pol)
        {
            var ConvexHull = (pol.ConvexHull() as Polygon);
            var n = ConvexHull.Coordinates();
            var lines = GetOutsideLines(ConvexHull,1e-10).OrderBy(x=> -x.Length).ToList();
            var result = new List<KeyValuePair<Extents3d, Matrix3d>>();
            foreach (var ln in lines)
            {
                // Rotating by the negative of the edge's angle from GetAngleTo makes that edge
                // horizontal, so the extents become a box aligned with it.
                var mat = Matrix3d.Rotation(-ln.StartPoint.GetAngleTo(ln.EndPoint), Vector3d.ZAxis, ln.StartPoint);
                // The extents are seeded with the first point so that AddPoint only ever widens a
                // real box.
                var extend = new Extents3d(n[0].TransformBy(mat), n[0].TransformBy(mat));
                foreach (var pt1 in n)
                {
                    extend.AddPoint(pt1.TransformBy(mat));
                }

                result.Add(new KeyValuePair<Extents3d, Matrix3d>(extend, mat));

            }
            var result1 = result.OrderBy(x => x.Key.Area()).FirstOrDefault();
            
            // The inverse matrix maps the box corners from the rotated frame back to the drawing
            // frame.
            return result1.Key.CoordinatesFull()
                .Transforms(result1.Value.Inverse()).ToList().ToPolygon();
        }
        /// <summary>
        /// Same procedure as MinRectangle but keeps the largest-area box. It computes no hull
        /// itself and uses the given polygon's coordinates and exterior edges as they are.
        /// </summary>
        public static Polygon MaxRectangle(this Polygon ConvexHull)
        {
            var n = ConvexHull.Coordinates();
            var lines = GetOutsideLines(ConvexHull, 1e-10).OrderBy(x => -x.Length).ToList();
            var result = new List<KeyValuePair<Extents3d, Matrix3d>>();
            foreach (var ln in lines)
            {
                var mat = Matrix3d.Rotation(- ln.StartPoint.GetAngleTo(ln.EndPoint), Vector3d.ZAxis, ln.StartPoint);
                var extend = new Extents3d(n[0].TransformBy(mat), n[0].TransformBy(mat));
                foreach (var pt1 in n)
                {
                    extend.AddPoint(pt1.TransformBy(mat));
                }

                result.Add(new KeyValuePair<Extents3d, Matrix3d>(extend, mat));

            }
            var result1 = result.OrderBy(x => -x.Key.Area()).FirstOrDefault();

            return result1.Key.CoordinatesFull()
                .Transforms(result1.Value.Inverse()).ToList().ToPolygon();
        }

        /// <summary>
        /// Flat end caps and mitre joins keep offset corners sharp. A positive offset grows the
        /// polygon and a negative one shrinks it. Any result that is not a single Polygon, such as
        /// a MultiPolygon when shrinking splits the shape, raises an exception.
        /// </summary>
        public static Polygon GetOffset(this Polygon pol, double offset)
        {
            var bufferEnd = new BufferParameters() { EndCapStyle = EndCapStyle.Flat, JoinStyle = JoinStyle.Mitre };
            var geo = BufferOp.Buffer(pol, offset, bufferEnd);
            if (!(geo is Polygon))
            {
                throw new Exception("Cannot Get Buffer here: geo.GetType()=" + geo.GetType()?.ToString());
            }

            return geo as Polygon;
        }

        public static Point3dCollection GetConvexHull(this Point3dCollection pts) =>
            GetConvexHull(pts.ToList()).ToCollection();

        /// <summary>
        /// The points are flattened into an NTS MultiPoint and its hull's coordinates are returned.
        /// For a polygonal hull this is a closed ring with the first point repeated at the end;
        /// degenerate input yields the point or line coordinates instead.
        /// </summary>
        public static List<Point3d> GetConvexHull(this IEnumerable<Point3d> pts)
        {
            var gf = new GeometryFactory();
            var mp = gf.CreateMultiPoint(pts.Select(x => x.ToPoint()).ToArray());

            mp.Normalize();
            return mp.ConvexHull().Coordinates.ToPoint3ds();
        }
        public static List<List<Point3d>> GetConvexHull(this IEnumerable<IEnumerable<Point3d>> ptss)
        {
            return ptss.Select(x => x.GetConvexHull()).ToList();
        }

        /// <summary>
        /// Polygon.Coordinates includes hole rings after the shell; a null polygon gives an empty
        /// list.
        /// </summary>
        public static List<Point3d> Coordinates(this Polygon pol) =>
            pol == null ? new List<Point3d>() : pol.Coordinates.ToPoint3ds();

        /// <summary>
        /// Only the shell ring is returned, so holes are ignored by every caller of this method.
        /// </summary>
        public static List<Point3d> OutsideCoordinates(this Polygon pol) =>
            pol == null ? new List<Point3d>() : pol.ExteriorRing.Coordinates.ToPoint3ds();

        /// <summary>
        /// Yields consecutive vertex pairs of the closed exterior ring, and the ring's repeated
        /// last point makes the final pair close the loop. Pairs whose 2D distance is not above
        /// Tolerance are skipped. The iterator is lazy and re-reads the ring on each enumeration.
        /// </summary>
        public static IEnumerable<Ln3d> GetOutsideLines(this Polygon pol, double Tolerance = 1e-10)
        {
            var coords = pol.OutsideCoordinates();
            if (coords.Count > 1)
                for (int i = 0; i < coords.Count - 1; i++)
                {
                    if (coords.GetDist2d(i, i + 1) > Tolerance)
                        yield return new Ln3d(coords[i], coords[i + 1]);
                }
        }

        public static Extents3d GetExtents3d(this Polygon pol) => pol.Coordinates().GetExtents3d();

        public static List<Point3d> ToPoint3ds(this Coordinate[] coords) =>
            coords.Select(x => x.ToPoint3d()).ToList();

        /// <summary>
        /// Each conversion to or from NTS forces Z to 0.
        /// </summary>
        public static Point ToPoint(this Point3d pt) => new Point(pt.X, pt.Y, 0);
        public static Coordinate ToCoord(this Point3d pt) => new Coordinate(pt.X, pt.Y);
        public static Point3d ToPoint3d(this Coordinate pt) => new Point3d(pt.X, pt.Y, 0);
        public static Point3d ToPoint3d(this Point pt) => new Point3d(pt.X, pt.Y, 0);


        /// <summary>
        /// CreatePolygon needs a closed ring, so CoordinatesFull must end with its first corner
        /// again.
        /// </summary>
        public static Polygon ToPolygon(this Extents3d e3d) => new GeometryFactory().CreatePolygon(
            e3d.CoordinatesFull().Select(x => x.ToCoord()).ToArray());

        /// <summary>
        /// The curve is sampled into points by DividePts, using min_dist and min_number_edge, and
        /// the points are closed into a polygon.
        /// </summary>
        public static Polygon ToPolygon(this Curve cv, double min_dist = -1, double min_number_edge = 10)
            => cv.DividePts(min_dist, min_number_edge).ToPolygon();

        public static Polygon ToPolygonOutside(this Curve cv, int tol = 3)
            => cv.ToPolylineOutside(tol).ToPolygon();

        public static Polygon ToPolygonInside(this Curve cv, int tol = 3)
            => cv.ToPolylineInside(tol).ToPolygon();
        public static List<Polygon> ToPolygons(this IEnumerable<Curve> cvs)
            => cvs.Select(x => x.ToPolygon(-1, 10)).ToList();

        /// <summary>
        /// Appends the first point to the caller's list when the ends differ, so the list itself is
        /// changed. The 1e-20 threshold means only exactly coincident ends count as closed. An
        /// empty list makes Last throw.
        /// </summary>
        public static Polygon ToPolygon(this List<Point3d> e3d)
        {
            var gf = new GeometryFactory();
            if (e3d.Last().DistanceTo(e3d.First()) > 1e-20)
                e3d.Add(e3d.First());
            var query = e3d.Select(x => x.ToCoord()).ToArray();
            return gf.CreatePolygon(query);
        }

        public static Polygon ToPolygon(this Point3dCollection e3d) => e3d.ToList().ToPolygon();

        /// <summary>
        /// A union of disjoint boxes is a MultiPolygon, so the cast gives null in that case.
        /// </summary>
        public static Polygon ToPolygon(this Extents3d e3d, Extents3d e3dthat)
        {
            var p1 = e3d.ToPolygon();
            var p2 = e3dthat.ToPolygon();
            return p1.Union(p2) as Polygon;
        }

        /// <summary>
        /// True when any polygon in the list touches pol, meaning their boundaries meet while their
        /// interiors do not overlap.
        /// </summary>
        public static bool Touches(this Polygon pol, IEnumerable<Polygon> pols) =>
            pols.Any(x => x.Touches(pol));

        /// <summary>
        /// Folds the boxes into one polygon by successive unions. A union that is not a single
        /// Polygon leaves the running result unchanged, which drops a disjoint box. A
        /// TopologyException is logged and that box is skipped; other exceptions propagate.
        /// </summary>
        private static Polygon CombinePolygon(this Extents3d e3d, IEnumerable<Extents3d> e3dthat)
        {
            Polygon psum = e3d.ToPolygon();

            foreach (var _e3dthat in e3dthat)
            {
                Polygon ee3dthat = _e3dthat.ToPolygon();
                try
                {
                    psum = psum.Union(ee3dthat) as Polygon ?? psum;
                }
                catch (TopologyException ex)
                {
                    EDs.Princ($"CombinePolygon: {ex.Message}\n{_e3dthat}");
                }
            }

            return psum;
        }

        /// <summary>
        /// The coordinates include hole rings after the shell, since they come from
        /// Polygon.Coordinates.
        /// </summary>
        public static List<Point3d> CombinePTS(this Extents3d e3d, IEnumerable<Extents3d> e3dthat) =>
            e3d.CombinePolygon(e3dthat).Coordinates.Select(x => x.ToPoint3d()).ToList();

        public static Polygon Combine(this Extents3d e3d, IEnumerable<Extents3d> e3dthat) =>
            e3d.CombinePolygon(e3dthat);

        public static List<Polygon> ConvertToPolygon(this IEnumerable<Extents3d> e3dthat) =>
            e3dthat.Select(x => x.ToPolygon()).ToList();
        /// <summary>
        /// Each point list is closed in place by ToPolygon as it is converted.
        /// </summary>
        public static List<Polygon> ConvertToPolygon(this IEnumerable<List<Point3d>> exds) {
            var res = new List<Polygon>();
            foreach (var e3d in exds)
            {
                res.Add(e3d.ToPolygon());
            }
            return res;
                
        } 
        public static List<Polygon> CombineToPolygon(this List<List<Point3d>> exds)
        {
            return ConvertToPolygon(exds).CombineToPolygon();
        }

        /// <summary>
        /// Each curve's coordinates become a polygon, the polygons are unioned, and only the
        /// exterior rings of the results are returned, so holes are dropped.
        /// </summary>
        public static List<List<Point3d>> TraceOutside(this List<Curve> straight_cvs)
        {
            return straight_cvs.Select(x => x.Coordinates().ToList()).ConvertToPolygon()
                .CombineToPolygon().Select(x => x.ExteriorRing.Coordinates.Select(x1 => x1.ToPoint3d()).ToList())
                .ToList();
        }
        /// <summary>
        /// Unions every non-null polygon with non-zero area into one geometry, then splits a
        /// MultiPolygon result into its parts. A list of zero or one element is returned as given,
        /// without filtering. A union that throws is logged and that polygon is left out. Result
        /// types other than Polygon or MultiPolygon are logged and produce an empty list.
        /// </summary>
        public static List<Polygon> CombineToPolygon(this List<Polygon> exds)
        {
            if (exds.Count <= 1) return exds;
            var result = new List<Polygon>();
            var failed = new List<Polygon>();

            var n = 0;
            Geometry pl =null;
            foreach (var e3d in exds)
            {
                if (e3d != null && e3d.Area.Eq(0, 1e-5) == false)
                {
                    if (pl == null)
                        pl = e3d;
                    else
                    {
                        try
                        {
                            pl = pl.Union(e3d);
                           
                        }
                        catch (Exception eee)
                        {
                            EDs.Princ("CombineToPolygon fail: at n=" + n + "/" + exds.Count + " " + eee.Message + "\n" +e3d.Area
                                      + "\n" + e3d.Coordinates.ToString(" ", x => x.X + "," + x.Y));
                            failed.Add(e3d);
                        }

                        // n counts union attempts only, not skipped or first polygons.
                        n++;
                    }
                }
            }

            if (pl != null)
            {
                if (pl is Polygon)
                {
                    result.Add(pl as Polygon);
                }
                else if (pl is MultiPolygon multiPolygon)
                {
                    foreach (var geometry in multiPolygon)
                    {
                        if (geometry is Polygon polygon)
                        {
                            result.Add(polygon);
                        }
                        else
                        {
                            EDs.WriteLine("CombineToPolygon: a.GeometryType=" + geometry.GeometryType);
                        }
                    }
                }
                else
                {
                    EDs.WriteLine("CombineToPolygon: pl.GeometryType=" + pl.GeometryType);
                }
            }

            return result;
        }

        /// <summary>
        /// Only the exterior ring is written, because ToPolyline reads OutsideCoordinates; tr and
        /// btr are passed through unchanged.
        /// </summary>
        public static ObjectId ToDatabase(this Polygon exds, Transaction tr = null, BlockTableRecord btr = null) =>
            exds.ToPolyline(1e-5, 1e-4).ToDatabase(tr, btr);

        public static ObjectIdCollection ToDatabase(this List<Polygon> exds, Transaction tr, BlockTableRecord btr) =>
            exds.Select(x => x.ToPolyline(1e-5, 1e-4)).ToDatabase(tr, btr);

        /// <summary>
        /// Throws on an empty list. It keeps the running union as a single Polygon and sets aside
        /// any piece whose union is not one polygon or throws. The set-aside pieces are retried
        /// after all others, since later pieces may have joined the gap. Pieces that still fail are
        /// returned on their own, and the merged polygon is added last.
        /// </summary>
        public static List<Polygon> CombineToPolygonOld(this List<Polygon> exds)
        {
            if (exds.Count == 0)
            {
                throw new Exception("CombineToPolygon: exds.count=0");
            }

            if (exds.Count == 1) return exds;
            var result = new List<Polygon>();
            var failed = new List<Polygon>();

            var n = 0;
            Polygon pl =null;
            foreach (var e3d in exds)
            {
                if (e3d != null && e3d.Area.Eq(0, 1e-5) == false)
                {
                    if (pl == null)
                        pl = e3d;
                    else
                    {
                        try
                        {
                            // The union is attempted on a copy, so a failed step leaves pl as it
                            // was.
                            var ptl = pl.Copy() as Polygon;
                            if (ptl!=null)
                            {
                                var e = ptl.Union(e3d);
                                if (e is Polygon)
                                {
                                    ptl = ptl.Union(e3d) as Polygon;
                                    if (ptl != null)
                                        pl = ptl;
                                    else
                                    {
                                        failed.Add(e3d);
                                        EDs.Princ($"pl1={ptl.GeometryType}");
                                    }
                                }
                                else
                                {
                                    failed.Add(e3d);
                                    EDs.Princ($"p1type={e.GeometryType}");
                                }
                            }
                            else
                            {
                                EDs.Princ($"pl type={pl.GeometryType}");
                            }
                        }
                        catch (Exception eee)
                        {
                            EDs.Princ("CombineToPolygon fail: at n=" + n + "/" + exds.Count + " " + eee.Message + "\n" +e3d.Area
                                      + "\n" + e3d.Coordinates.ToString(" ", x => x.X + "," + x.Y));
                            failed.Add(e3d);
                        }

                        n++;
                    }
                }

            }

            if (pl != null)
            {
                // Second pass over the set-aside pieces, in the order they failed.
                foreach (var _e3dthat in failed)
                {
                    if (_e3dthat != null)
                    {
                        try
                        {
                            var pt = pl.Copy() as Polygon;
                            if (pt != null)
                            {
                                pt = pt.Union(_e3dthat) as Polygon;
                                if (pt != null)
                                    pl = pt;
                                else
                                {
                                    result.Add(_e3dthat);
                                    EDs.Princ($"pl1={_e3dthat.GeometryType}");
                                }
                            }
                            else
                            {
                                EDs.Princ($"pl type={pl.GeometryType}");
                            }
                        }
                        catch (Exception e)
                        {
                            EDs.Princ("CombineToPolygon Add Second: " + e.Message + "\n" + _e3dthat.Coordinates.ToString(" ", x=> x.X+","+x.Y));
                            result.Add(_e3dthat);
                        }

                        n++;
                    }

                }
            }
            else
            {
                EDs.Princ($"pl=null");
            }

            if (pl != null)
            {
                // The merged polygon is always the last element when present.
                result.Add(pl);
            }

            return result;
        }

        public static List<Point3dCollection> ConvertToPoint3dCollection(this List<Polygon> pls) =>
            pls.Select(x => x.Coordinates.Select(x1 => x1.ToPoint3d()).ToCollection()).ToList();

        /// <summary>
        /// Produces a closed polyline from the exterior ring after removing duplicate and
        /// near-straight points.
        /// </summary>
        public static Polyline ToPolyline(this Polygon pl, double duplicate= 1e-5, double straight = 1e-4) => pl.StraightPoints(duplicate, straight).ToPolyline(true);
        public static List<Point3d> StraightPoints(this Polygon pl, double duplicate = 1e-5, double straight = 1e-4) =>
            pl.OutsideCoordinates().StraightPoints(duplicate, straight);
        /// <summary>
        /// A threshold of 1e-10 or less disables its step. For example, duplicate 0 with straight
        /// 1e-4 runs only RemoveStraight, and both at 0 return the input list itself.
        /// </summary>
        public static List<Point3d> StraightPoints(this List<Point3d> pts, double duplicate = 1e-5, double straight = 1e-4)
        {
            if (duplicate <= 1e-10 || straight <=1e-10)
            {
                if (duplicate <= 1e-10)
                {
                    if (straight <= 1e-10) return pts;
                    return pts.RemoveStraight(straight);
                }

                return pts.RemoveDuplicate(duplicate);
            }

            return pts.RemoveDuplicate(duplicate).RemoveStraight(straight);

        }

        /// <summary>
        /// Builds a region from the exterior ring and subtracts a region for each hole. Holes that
        /// fail to convert are skipped. The method returns null when the polygon or its exterior
        /// region is null.
        /// </summary>
        public static Region ToRegion(this Polygon pol)
        {
            if (pol == null) return null;
            var result = pol.ExteriorRing.Coordinates.ToPoint3ds().ToRegion();
            if (result != null)
            {
                foreach (var hole in pol.Holes)
                {
                    var reg1 = hole.Coordinates.ToPoint3ds().ToRegion();
                    if (reg1 != null)
                    {
                        result.Subtract(reg1);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The exterior polyline comes first, followed by one closed polyline per hole. In
        /// developer mode the exterior and holes get different colour indices.
        /// </summary>
        public static List<Polyline> ToPolylineCollection(this Polygon pol)
        {
            var result = new List<Polyline>();
            var exterior = pol.ExteriorRing.Coordinates.ToPoint3ds().ToPolyline(true);
            if (exterior != null)
            {
                if (EDs.isDeveloper)
                    exterior.ColorIndex = 11;
                result.Add(exterior);

            }

            foreach (var hole in pol.Holes)
            {
                var holepol = hole.Coordinates.ToPoint3ds().ToPolyline(true);
                if (holepol != null)
                {
                    if (EDs.isDeveloper)
                        holepol.ColorIndex = 30;
                    result.Add(holepol);
                }
            }

            return result;
        }
    }
}
