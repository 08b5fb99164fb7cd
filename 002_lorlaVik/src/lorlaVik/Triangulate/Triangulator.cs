/*
 * Triangulates point positions taken from drawing objects with NetTopologySuite's Delaunay builder
 * and answers elevation queries from the result. Each constructor fills PTS, and IDS through the
 * ref argument, via GetPositions. Calculate then turns every returned triangle polygon into an NTS
 * Triangle and records its three edges twice: in LNS with Z and in LNS2d flattened, both in the
 * same order. Z tries, in order, a nearby input point, a containing triangle and then the nearest
 * edge. The static class adds the plan distance from a point to a triangle and conversions between
 * ZwCAD and NTS points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Triangulate;
using lorlaVik.AutoCad;
using lorlaVik.AutoCad.BaseObject;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
namespace lorlaVik.Triangulate
{
    public class Triangulator
    {
        public List<Triangle> Triangles = new List<Triangle>();
        List<Point3d> PTS=new List<Point3d>();
        List<ObjectId> IDS=new List<ObjectId>();
        /// <summary>
        /// LNS and LNS2d are filled in step, so an index found in LNS2d addresses the same edge,
        /// with Z, in LNS.
        /// </summary>
        List<Ln3d> LNS = new List<Ln3d>();
        List<Ln3d> LNS2d = new List<Ln3d>();
        List<Ln3d> LNS3d = new List<Ln3d>();
        public Triangulator(ObjectIdCollection ids,string str="")
        {
            PTS=ids.GetPositions(ref IDS, true,str);
            Calculate();
        }
        public Triangulator(DBObjectCollection dbs, string str = "")
        {
            PTS = dbs.GetPositions(ref IDS, true, str);
            Calculate();
        }
        public Triangulator(DBObject dbs, string str = "")
        {
            PTS = dbs.GetPositions(ref IDS, true, str);
            Calculate();
        }
        /// <summary>
        /// Only sites are set, with no constraint segments. Each result polygon is a closed ring,
        /// so its first three coordinates are the vertices, and rings with fewer than three
        /// coordinates are skipped.
        /// </summary>
        private void Calculate()
        {
            ConformingDelaunayTriangulationBuilder builder=new ConformingDelaunayTriangulationBuilder();
            builder.SetSites(new MultiPoint(PTS.Select(x=>x.ToPoint()).ToArray()));
            var rn1 = builder.GetTriangles(new GeometryFactory());

            foreach (Polygon p in rn1)
            {
                var c = p.Coordinates.ToList();
                if (c.Count<3) continue;
                var tr = new Triangle(c[0],c[1],c[2]);
                Triangles.Add(tr); 
                LNS.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[0]), AutoCad.Polygons.ToPoint3d(c[1])));
                LNS.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[1]), AutoCad.Polygons.ToPoint3d(c[2])));
                LNS.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[2]),AutoCad.Polygons.ToPoint3d(c[0])));

                LNS2d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[0]).NoZ(), AutoCad.Polygons.ToPoint3d(c[1]).NoZ()));
                LNS2d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[1]).NoZ(), AutoCad.Polygons.ToPoint3d(c[2]).NoZ()));
                LNS2d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[2]).NoZ(), AutoCad.Polygons.ToPoint3d(c[0]).NoZ()));
                LNS3d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[0]).NoZ(), AutoCad.Polygons.ToPoint3d(c[1]).NoZ()));
                LNS3d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[1]).NoZ(), AutoCad.Polygons.ToPoint3d(c[2]).NoZ()));
                LNS3d.Add(new Ln3d(AutoCad.Polygons.ToPoint3d(c[2]).NoZ(), AutoCad.Polygons.ToPoint3d(c[0]).NoZ()));
            }
        }
        /// <summary>
        /// Returns def when there are no points, or when there is exactly one point and it lies
        /// more than mindist away in plan. Otherwise the first point within mindist in plan
        /// supplies its own Z. Failing that, the first triangle containing pt in plan interpolates
        /// Z over its plane.
        /// </summary>
        public double Z(Point3d pt, double def, double mindist = 0.045)
        {
            if (PTS.Count == 0 || (PTS.Count == 1 && PTS[0].Dist2d( pt)>mindist))
                return def;
            else
            if (PTS.Any(x=>x.Dist2d( pt)<mindist))
            {
                var p = PTS.FirstOrDefault(x => x.Dist2d( pt) < mindist);
                return  p.Z;
            }
            else
                if (Triangles.Count>0)
                {
                    var t = Triangles.FirstOrDefault(x => AutoCad.Coords.Inside(pt, Polygons.ToPoint3d(x.P0), Polygons.ToPoint3d(x.P1), Polygons.ToPoint3d(x.P2), Polygons.ToPoint3d(x.P0)));
                    if(t!=null)
                      return t.InterpolateZ(Polygons.ToCoord(pt));
                    else
                    {
                      // Outside every triangle, the edge with the smallest sum of plan distances
                      // to its ends is chosen. When Project2d succeeds, Z is interpolated along
                      // the 3D edge by the plan fraction. Example: edge (0,0,1)-(10,0,3) with foot
                      // (4,0) gives 1 + 2·0.4 = 1.8. Otherwise the Z of the point returned by Near
                      // is used.
                      var ln1 = LNS2d.OrderBy(x => x.StartPoint.Dist2d(pt) + x.EndPoint.Dist2d(pt)).FirstOrDefault();
                      var ln2 = LNS[LNS2d.IndexOf(ln1)];
                      if (Intersect2dExtension.Project2d(pt, ln1.StartPoint, ln1.EndPoint, out Point3d p))
                        return (ln2.StartPoint + ln2.StartPoint.GetVectorTo(ln2.EndPoint) * p.Dist2d(ln1.StartPoint) / ln1.StartPoint.Dist2d(ln1.EndPoint)).Z;
                      else
                        return pt.Near(ln2.StartPoint, ln2.EndPoint).Z;
                    }
                }
            // Reached when there are points but no triangles, such as with exactly two points.
            return def;
        }
    }

    public static class TriangulatorExtentsions
    {
        /// <summary>
        /// Smallest plan distance from pt to the three edges. An edge counts only when
        /// Intersect2dExtension.Dist2d reports success, and the result is double.MaxValue when no
        /// edge does.
        /// </summary>
        public static double Dist2d(this Triangle tr, Point3d pt)
        {
            double ptmin = double.MaxValue;
            double ptt = 0.0;
            if (Intersect2dExtension.Dist2d(pt, AutoCad.Polygons.ToPoint3d(tr.P0), AutoCad.Polygons.ToPoint3d(tr.P1), out ptt))
                ptmin = Math.Min(ptmin, ptt);
            if (Intersect2dExtension.Dist2d(pt, AutoCad.Polygons.ToPoint3d(tr.P1), AutoCad.Polygons.ToPoint3d(tr.P2), out ptt))
                ptmin = Math.Min(ptmin, ptt);
            if (Intersect2dExtension.Dist2d(pt, AutoCad.Polygons.ToPoint3d(tr.P2), AutoCad.Polygons.ToPoint3d(tr.P0), out ptt))
                ptmin = Math.Min(ptmin, ptt);
            return ptmin;
        }

        public static NetTopologySuite.Geometries.Point ToPoint(this ZwSoft.ZwCAD.Geometry.Point3d pt)
        {
            return new NetTopologySuite.Geometries.Point(pt.X, pt.Y, pt.Z);
        }
        public static Point3d ToPoint3d(this NetTopologySuite.Geometries.Point pt)
        {
            return new Point3d(pt.X, pt.Y, pt.Z);
        }
        private static Point3d ToPoint3d1(this NetTopologySuite.Geometries.Coordinate pt)
        {
            return new Point3d(pt.X, pt.Y, pt.Z);
        }
        public static Point ToPoint(this NetTopologySuite.Geometries.Coordinate pt)
        {
            return new NetTopologySuite.Geometries.Point(pt.X, pt.Y, pt.Z);
        }
        /// <summary>
        /// Z is set by the initializer because the two-argument Coordinate constructor takes only X
        /// and Y.
        /// </summary>
        public static Coordinate ToCoordinate(this Point  pt)
        {
            return new   Coordinate(pt.X, pt.Y) { Z = pt.Z };
        }
    }
}
