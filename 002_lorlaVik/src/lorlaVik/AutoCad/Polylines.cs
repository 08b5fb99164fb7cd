/*
 * Builds closed polylines with arc segments from a point list or from an Extents3d's coordinates:
 * one version has rounded corners, the other looks like a revision cloud. Each public method first
 * rewrites the points through its private splitter. It then adds one vertex per point, with a
 * bulge whose sign follows Coords.IsClockwise.
 */
using lorlaVik.AutoCad.BaseObject;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// 修改线段样式
    /// </summary>
    public static class Polylines
    {



        /// <summary>
        /// 将点列表转为POLYLINE
        /// </summary>
        public static Polyline ToRoundedPolyline(this List<Point3d> pts, double angleDeg = 90)
        {
            // Atan(1) is π/4, so the bulge is the tangent of a quarter of the arc angle in
            // radians. A value of 90 gives about 0.414, a quarter circle.
            var bulge = Math.Tan((angleDeg * Math.Atan(1.0) / 180.0));

            var spts = SplitToRoundedPointList(pts);
            Polyline polyline = new Polyline();
            foreach (var pt in spts)
            {
                // Only odd-indexed points, the trimmed ends of edges, carry the bulge, so just the
                // span across each corner becomes an arc. IndexOf returns the first match, so the
                // closing copy of the first point gets 0.
                polyline.AddVertexAt(polyline.NumberOfVertices, pt.To2d(), spts.IndexOf(pt) % 2 == 1 ? (Coords.IsClockwise(spts) ? -bulge : bulge) : 0, 0, 0);
            }
            polyline.Closed = true;
            return polyline;
        }

        public static Polyline ToRoundedPolyline(this Extents3d e3d, double angleDeg = 90)
        {
            return e3d.CoordinatesFull().ToRoundedPolyline(angleDeg);
        }

        private static List<Point3d> SplitToRoundedPointList(this List<Point3d> _pts)
        {
            var e3d = new Extents3d(new Point3d(_pts.Select(x => x.X).Min(), _pts.Select(x => x.Y).Min(), 0), new Point3d(_pts.Select(x => x.X).Max(), _pts.Select(x => x.Y).Max(), 0));
            // Each edge is cut back at both ends by 15% of the shorter box side, so a 10 by 4 box
            // trims 0.6 from each end.
            var tl = 0.15 * Math.Min(e3d.Height(), e3d.Width());
            List<Point3d> pts = new List<Point3d>();

            for (int i = 0; i < _pts.Count - 1; i++)
            {
                var ln = new Ln3d(_pts[i], _pts[i + 1]);

                var p = ln.StartPoint.Polar(ln.EndPoint, tl);
                var p2 = ln.EndPoint.Polar(ln.StartPoint, tl);

                pts.AddIf(p, p2);
            }
            pts.Add(pts.First());

            return pts;
        }



        /// <summary>
        /// 将点列表转为POLYLINE
        /// </summary>
        public static Polyline ToRevCloudPolyline(this List<Point3d> pts, double angleDeg = 90)
        {
            var bulge = Math.Tan((angleDeg * Math.Atan(1.0) / 180.0));
            var spts = SplitToPointList(pts);

            Polyline polyline = new Polyline();
            foreach (var pt in spts)
            {
                // Every vertex gets the same bulge, so each span between samples becomes one
                // scallop.
                polyline.AddVertexAt(polyline.NumberOfVertices, pt.To2d(), Coords.IsClockwise(spts) ? -bulge : bulge, 0, 0);
            }
            polyline.Closed = true;
            return polyline;
        }

        public static Polyline ToRevCloudPolyline(this Extents3d e3d, double angleDeg = 90)
        {
            return e3d.CoordinatesFull().ToRevCloudPolyline(angleDeg);
        }


        private static List<Point3d> SplitToPointList(this List<Point3d> _pts)
        {
            var e3d = new Extents3d(new Point3d(_pts.Select(x => x.X).Min(), _pts.Select(x => x.Y).Min(), 0), new Point3d(_pts.Select(x => x.X).Max(), _pts.Select(x => x.Y).Max(), 0));
            var tl = 0.1 * (e3d.Height() + e3d.Width());
            // Points that all coincide yield an empty list, leaving the polyline without vertices.
            if (tl < 0 || e3d.Width().Eq(0) && e3d.Height().Eq(0))
            {
                return new List<Point3d>();
            }
            // A flat run is widened by the first tl, so the shorter side is nonzero and length /
            // tl below cannot divide by zero.
            if (e3d.Width().Eq(0))
            {
                e3d = new Extents3d(e3d.MinPoint.Move(-tl, 0, 0), e3d.MaxPoint.Move(tl, 0, 0));
            }
            else if (e3d.Height().Eq(0))
            {
                e3d = new Extents3d(e3d.MinPoint.Move(0, -tl, 0), e3d.MaxPoint.Move(0, tl, 0));
            }
            tl = _pts.Count < 10 ? 0.25 * (Math.Min(e3d.Height(), e3d.Width())) : Math.Min(_pts.TotalLength() / 70, 20 * _pts.TotalLength() / _pts.Count);
            List<Point3d> pts = new List<Point3d>();

            for (int i = 0; i < _pts.Count - 1; i++)
            {
                var ln = new Ln3d(_pts[i], _pts[i + 1]);

                var length = ln.StartPoint.DistanceTo(ln.EndPoint);
                // Rounds length / tl to the nearest integer and adds one, with a minimum of 2. A
                // 10-long edge with tl 2.5 gives n = 5.
                var n = (int)(1 + 0.5 + length / tl);

                pts.AddIf(ln.GetSamplePoints(Math.Max(2, n)));
            }
            pts.Add(pts[0]);
            return pts;
        }



    }
}
