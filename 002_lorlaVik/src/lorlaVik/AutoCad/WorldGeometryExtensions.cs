/*
 * Draws temporary markers, leaders, dimension labels and arrows into a WorldGeometry. Most sizes
 * are fractions of the VIEWSIZE system variable, so the graphics keep the same size on screen at
 * any zoom. The static ColorIndex and Scale are shared by every call that reads them. Arrows all
 * go through DrawStandardArrow, which pushes a move-rotate-scale transform, draws a unit arrow
 * shape and pops it. Every PushModelTransform here is followed by a PopModelTransform, so later
 * drawing is not affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Geometry;
namespace lorlaVik.AutoCad
{
    public static class WorldGeometryExtensions
    {

        public static void PushModelTransform(this WorldGeometry geo, Point3d p)
        {
            geo.PushModelTransform(Matrix3d.Displacement(p.GetAsVector()));
        }

        public static void MarkupBar(this WorldGeometry geo, Point3d p, Point3d pt, double left, double _right = 0, short color = 3)
        {
            // If the right width is within 0.1 of zero it is taken to mean "not given", and the
            // bar is made symmetric by using the left width.
            double right = _right.Eq(0, 0.1) ? left : _right;
            using (var t = Curves.Rec(p, pt, left, right, true))
            {
                t.ColorIndex = color;
                geo.Draw(t);
            }

        }

        public static int ColorIndex = 251;
        public static double Scale = 1;
        public enum MarkupType
        {
            Cross,
            Circle
        }

        public static void MarkupLinear(this WorldGeometry geo, Point3d p, Point3d pt)
        {

            geo.DrawStandardArrow(p, pt);
            geo.Draw(new Line(p, pt));
        }
        public static void MarkupPoint(this WorldGeometry geo, MarkupType type, params Point3d[] pts)
        {
            // The marker size is 2.5% of the view height; for example, VIEWSIZE 400 with Scale 1
            // gives size 10.
            double size = Sysvar.Double("VIEWSIZE") * 0.025*Scale;
            if (type == MarkupType.Cross)
            {
                // The two lines pass through the origin at 45° and 135° and reach ±size along
                // those directions. They are built once and moved onto each point by a
                // displacement transform, so one pair of entities serves every point.
                Line l1 = new Line(Point3d.Origin.Polar(Math.PI / 4, size), Point3d.Origin.Polar(Math.PI / 4, -size));
                Line l2 = new Line(Point3d.Origin.Polar(3 * Math.PI / 4, size), Point3d.Origin.Polar(3 * Math.PI / 4, -size));
                l1.ColorIndex = ColorIndex;
                l2.ColorIndex = ColorIndex;
                foreach (Point3d p in pts)
                {
                    geo.PushModelTransform(Matrix3d.Displacement(p.GetAsVector()));
                    geo.Draw(l1);
                    geo.Draw(l2);
                    geo.PopModelTransform();
                }
            }
            else if (type == MarkupType.Circle)
            {
                // The circle's radius is half the cross size, so it fits inside a cross of the
                // same size.
                Circle c = new Circle(Point3d.Origin, Vector3d.ZAxis, 0.5 * size);
                c.ColorIndex = ColorIndex;
                foreach (Point3d p in pts)
                {
                    geo.PushModelTransform(Matrix3d.Displacement(p.GetAsVector()));
                    geo.Draw(c);
                    geo.PopModelTransform();
                }


            }

        }
        /// <summary>
        /// The tip is at the origin and the back edge is at x = −2, so with transform scale s the
        /// arrow is 2s long.
        /// </summary>
        private static Polyline Arrow21 = Curves.FromVertexs(new Point2d(), new Point2d(-2, -0.5), new Point2d(-2, 0.5), new Point2d());//标准1:2箭头形状用于标注尺寸
        /// <summary>
        /// This shape has the same length as Arrow21 but twice its width.
        /// </summary>
        private static Polyline Arrow22 = Curves.FromVertexs(new Point2d(), new Point2d(-2, -1), new Point2d(-2, 1), new Point2d());

        /// <summary>
        /// The move-rotate-scale transform puts the tip at pt and turns it to the angle from p to
        /// pt, so the arrow sits at pt pointing away from p. Because both shared shapes are
        /// recoloured on each call, they always draw in the current ColorIndex.
        /// </summary>
        private static void DrawStandardArrow(this WorldGeometry geo, Point3d p, Point3d pt, Polyline pl=null)//在pt处，使箭头由p指向pt
        {
            geo.PushModelTransform(Matrix3dExtensions.GetMoveRotateScale(pt, p.GetAngleTo(pt), GetStandardScale(p, pt)));

            Arrow21.ColorIndex = ColorIndex;
            Arrow22.ColorIndex = ColorIndex;
            geo.Draw(pl??Arrow21);

            geo.PopModelTransform();

        }

        public static void MarkupLeader(this WorldGeometry geo, Point3d p0, string str, string line2 = "", string textstyle = "")
        {
            // The bend point is offset from p0 by 2×0.015×VIEWSIZE×Scale in both directions; for
            // example, VIEWSIZE 400 with Scale 1 gives 12.
            geo.MarkupLeader(p0, p0.Move(Sysvar.Double("VIEWSIZE") * 0.015 * 2 * Scale, Sysvar.Double("VIEWSIZE") * 0.015 * 2 * Scale)
            , str, line2, textstyle);
        }

        public static void MarkupLeader(this WorldGeometry geo, Point3d p0, Point3d p1, string str, string line2 = "", string textstyle = "")
        {
            // t is the text height before Scale. The first value given to pd is replaced as soon
            // as the first text's width is known.
            double t = Sysvar.Double("VIEWSIZE") * 0.015;
            Point3d pd = p1.Move(t * 2 * Scale);
            using (var mt = new DBText())
            {
                mt.TextString = str;
                mt.Height = t * Scale;
                if (textstyle != "")
                {
                    mt.SetTextStyle(textstyle);
                }
                mt.ColorIndex = ColorIndex;
                // The shoulder line runs 1.2 times the text width, so it reaches past the end of
                // the text. The first line of text sits just above the shoulder.
                pd = p1.Move(1.2 * mt.Width());
                mt.Position = p1.Move(0.1 * mt.Width(), 0.2 * mt.Height);
                geo.Draw(mt);
            }
            if (line2 != "")
            {
                using (var mt = new DBText())
                {
                    mt.TextString = line2;
                    mt.Height = t * Scale;
                    if (textstyle != "")
                    {
                        mt.SetTextStyle(textstyle);
                    }
                    mt.ColorIndex = ColorIndex;
                    // If the second line is longer than the shoulder measured in X, the shoulder
                    // is extended to 1.2 times the second line's width. The second line is placed
                    // below the shoulder.
                    if (pd.X - p1.X < mt.Width())
                    {
                        pd = p1.Move(1.2 * mt.Width());
                    }
                    mt.Position = p1.Move(0.1 * mt.Width(), -1.2 * mt.Height);
                    geo.Draw(mt);
                }
            }

            // The arrow is drawn at p0 pointing away from p1. The two lines then draw the leader
            // and its horizontal shoulder.
            geo.DrawStandardArrow(p1, p0);
            geo.Draw(new Line(p1, p0));
            geo.Draw(new Line(p1, pd));
        }
        /// <summary>
        /// Uses the same layout steps as MarkupLeader, so a change to one leader's layout is not
        /// picked up by the other.
        /// </summary>
        public static void MarkupLeaderSimpler(this WorldGeometry geo, Point3d p0, Point3d p1, string str, string line2 = "", string textstyle = "")
        {
            double t = Sysvar.Double("VIEWSIZE") * 0.015;
            Point3d pd = p1.Move(t * 2 * Scale);
            using (var mt = new DBText())
            {
                mt.TextString = str;
                mt.Height = t * Scale;
                if (textstyle != "")
                {
                    mt.SetTextStyle(textstyle);
                }
                mt.ColorIndex = ColorIndex;
                pd = p1.Move(1.2 * mt.Width());
                mt.Position = p1.Move(0.1 * mt.Width(), 0.2 * mt.Height);
                geo.Draw(mt);
            }
            if (line2 != "")
            {
                using (var mt = new DBText())
                {
                    mt.TextString = line2;
                    mt.Height = t * Scale;
                    if (textstyle != "")
                    {
                        mt.SetTextStyle(textstyle);
                    }
                    mt.ColorIndex = ColorIndex;
                    if (pd.X - p1.X < mt.Width())
                    {
                        pd = p1.Move(1.2 * mt.Width());
                    }
                    mt.Position = p1.Move(0.1 * mt.Width(), -1.2 * mt.Height);
                    geo.Draw(mt);
                }
            }

            geo.DrawStandardArrow(p1, p0);
            geo.Draw(new Line(p1, p0));
            geo.Draw(new Line(p1, pd));
        }

        /// <summary>
        /// Pairs shorter than 0.001 draw nothing. Otherwise the distance label is placed at the
        /// midpoint, and the arrows at both ends point outward along the line.
        /// </summary>
        public static void DimDistance(this WorldGeometry geo, Point3d p, Point3d pt)
        {
            if (p.DistanceTo(pt) < 0.001)
            {
                return;
            }
            using (var mt = new DBText())
            {
                mt.TextString = p.DistanceTo(pt).ToString(1);
                mt.Height = Sysvar.Double("VIEWSIZE") * 0.01 * Scale;
                mt.ColorIndex = ColorIndex;
                mt.Position = p.MidPointTo(pt);
                geo.Draw(mt);
            };
            geo.DrawStandardArrow(p, pt);
            geo.DrawStandardArrow(pt, p);
            geo.Draw(new Line(p, pt));
        }

        /// <summary>
        /// The arrow scale is the smaller of 2% of the view height and 15% of the segment length.
        /// For example, VIEWSIZE 400 gives a base of 8. A 20-unit segment gives 3, which makes a
        /// 6-unit arrow, and a 100-unit segment stays at 8. A zero-length segment falls back to the
        /// base.
        /// </summary>
        public static double GetStandardScale(this Point3d p, Point3d pt)
        {
            double len = p.DistanceTo(pt);
            double baseScale = Sysvar.Double("VIEWSIZE") * 0.02; // 或箭头参考长度

            if (len > 0)
            {
                return Math.Min(baseScale, 0.15 * len);
            }
            return baseScale;
        }
        /// <summary>
        /// Unlike DimDistance, this draws one arrow at pt only, uses colour 9 and does not apply
        /// Scale to the text height.
        /// </summary>
        public static void DimRadius(this WorldGeometry geo, Point3d p, Point3d pt)
        {
            if (p.DistanceTo(pt) < 0.001)
            {
                return;
            }
            using (var mt = new DBText())
            {
                mt.TextString = p.DistanceTo(pt).ToString(1);
                mt.Height = Sysvar.Double("VIEWSIZE") * 0.01;
                mt.ColorIndex = 9;
                mt.Position = p.MidPointTo(pt);
                geo.Draw(mt);
            }


            geo.DrawStandardArrow(p, pt);
            geo.Draw(new Line(p, pt));
        }
        /// <summary>
        /// Labels each pair of consecutive points. A pair is skipped when its XY distance is
        /// 0.00001 or less, yet the label shows the 3D distance. With fewer than two points nothing
        /// is drawn.
        /// </summary>
        public static void DimDistance(this WorldGeometry geo, params Point3d[] pts)
        {
            if (pts.Length > 1)
            {
                for (int i = 0; i < pts.Length - 1; i++)
                {
                    var p = pts[i];
                    var pt = pts[i + 1];
                    if (p.Dist2d(pt) > 0.00001)
                    {
                        using (var mt = new DBText())
                        {

                            mt.TextString = p.DistanceTo(pt).ToString(1);
                            mt.Height = Sysvar.Double("VIEWSIZE") * 0.01;
                            mt.ColorIndex = 9;
                            mt.Position = p.MidPointTo(pt);
                            geo.Draw(mt);

                        };
                        geo.DrawStandardArrow(p, pt);
                        geo.DrawStandardArrow(pt, p);
                        geo.Draw(new Line(p, pt));
                    }

                }
            }

        }
        /// <summary>
        /// Draws only the distance text at the midpoint, with no arrows and no lines.
        /// </summary>
        public static void MarkupDistance(this WorldGeometry geo, Point3d pnear, Point3d p5)
        {
            var mt = new DBText();
            {

                mt.TextString = pnear.DistanceTo(p5).ToString(1);
                mt.Height = Sysvar.Double("VIEWSIZE") * 0.01;
                mt.ColorIndex = 9;
                mt.Position = pnear.MidPointTo(p5);
                geo.Draw(mt);

            };
        }
        /// <summary>
        /// Items that are not Entity objects are skipped without an error.
        /// </summary>
        public static void Draw(this WorldGeometry geo, DBObjectCollection dbs)
        {
            foreach (var v in dbs)
            {
                var t = v as Entity;
                if (t != null)
                {
                    geo.Draw(t);
                }

            }
        }
        /// <summary>
        /// T is not constrained, so any sequence is accepted; items that are not Entity objects are
        /// skipped.
        /// </summary>
        public static void Draw<T>(this WorldGeometry geo, IEnumerable<T> dbs)
        {
            foreach (var v in dbs)
            {
                var t = v as Entity;
                if (t != null)
                {
                    geo.Draw(t);
                }
            }
        }

        public static void DrawPLine(this WorldGeometry geo, params Point3d[] pts)
        {
            var pl = Curves.FromVertexs(pts);
            pl.ColorIndex = 9;
            geo.Draw(pl);
        }
        /// <summary>
        /// One generator is shared by every DrawLine call to choose the circle colours.
        /// </summary>
        public static Random rand = new Random();
        public static void DrawLine(this WorldGeometry geo, Point3d start, Point3d end, Circle c1 = null, Circle c3 = null)
        {
            // The circles given by the caller are changed in place: their radius and colour are
            // set, and c1 is also moved to the start point.
            var scale = Sysvar.Double("VIEWSIZE");
            var line = new Line(start, end);
            line.ColorIndex = 8;
            geo.Draw(line);
            if (c1 != null)
            {
                c1.Center = line.StartPoint;
                // The radius follows the GetStandardScale rule, min(0.02×VIEWSIZE, 0.15×length).
                // Next(1, 11) picks a colour index from 1 to 10.
                c1.Radius = line.Length < 0.0000001 ? scale * 0.02 : Math.Min(scale * 0.02, 0.15 * line.Length);
                c1.ColorIndex = rand.Next(1, 11);
                geo.Draw(c1);
            }
            if (c3 != null)
            {
                // c3 gets half of c1's sizing rule and keeps whatever centre the caller gave it.
                c3.Radius = line.Length < 0.0000001 ? scale * 0.01 : Maths.Min(scale * 0.01, 0.075 * line.Length);
                c3.ColorIndex = rand.Next(1, 11);
                geo.Draw(c3);
            }
            // The line and circles are drawn first, so a nearly zero-length segment still shows
            // up; only the arrow is left out.
            if (line.Length < 0.001)
            {
                return;
            }
            geo.DrawStandardArrow(start, end);

        }

    }
}
