/*
 * Draws throwaway markers into the drawing for inspecting geometry: bars, crosses, circles,
 * labels, arrowed lines and dimension-style arrows with distance text. Each method builds entities
 * and passes them one by one to SS.ToDatabase. Most sizes come from the VIEWSIZE system variable,
 * often capped by a fraction of the marked length, so markers stay readable at the current zoom.
 * Arrowheads start from one shared triangle shape that is moved, rotated and scaled onto an end
 * point.
 */
using lorlaVik.AutoCad.BaseObject;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace lorlaVik.AutoCad
{
    public static class MarkupInTest
    {
        public static void MarkupBar(this Point3d p, Point3d pt, double left, double _right = 0, short color = 3)
        {
            // A zero _right gives a symmetric bar, with left used on both sides.
            double right = _right.Eq(0) ? left : _right;
            Polyline pline = Curves.Rec(p, pt, left, right);
            pline.ColorIndex = color;
            SS.ToDatabase(pline);
        }

        public static void MarkupLinear(this Point3d p, Point3d pt)
        {
            // Arrowhead template: the tip is at the origin and the base is two units back and one
            // unit wide. The origin is repeated to close the shape.
            Polyline curve = Curves.FromVertexs(new Point2d(0, 0), new Point2d(-2, -0.5), new Point2d(-2, 0.5), new Point2d(0, 0));
            curve.Move(pt.GetAsVector());
            curve.Rotate(pt, p.GetAngleTo(pt));
            double d = p.DistanceTo(pt);
            // The head is moved so its tip sits on pt, then rotated and scaled about pt. The scale
            // is the smaller of 2% of VIEWSIZE and 15% of the length. With VIEWSIZE 100 and d 5
            // that is 0.75, giving a head 1.5 long.
            curve.Scale(pt, d > 0 ? Math.Min(Sysvar.Double("VIEWSIZE") * 0.02, 0.15 * d) : Sysvar.Double("VIEWSIZE") * 0.02);
            SS.ToDatabase(curve);

            // DrawLine adds the grey shaft and its own arrowhead at pt.
            p.DrawLine(pt);
        }
        /// <summary>
        /// Shared by every DrawLine call, where Next(1, 11) picks a colour index from 1 to 10.
        /// </summary>
        public static Random rand = new Random();

        public enum MarkupType
        {
            Cross, Circle
        }

        public static void MarkupOnDebug(this Point3d p, string str = "", MarkupType type = MarkupType.Cross)
        {
            if (EDs.notdevelop) return;

            double l = Sysvar.Double("VIEWSIZE");
            if (type == MarkupType.Cross)
            {
                // Each diagonal runs through the origin, reaching 2.5% of VIEWSIZE each way, and
                // is then moved to p. With VIEWSIZE 200 each stroke is 10 long.
                Line l1 = new Line(Point3d.Origin.Polar(45.DegreeToRadian(), l * 0.025), Point3d.Origin.Polar(45.DegreeToRadian(), -l * 0.025));
                Line l2 = new Line(Point3d.Origin.Polar(135.DegreeToRadian(), l * 0.025), Point3d.Origin.Polar(135.DegreeToRadian(), -l * 0.025));
                l1.Move(p.GetAsVector());
                l2.Move(p.GetAsVector());
                l1.ColorIndex = 30;
                l2.ColorIndex = 30;
                SS.ToDatabase(l1);
                SS.ToDatabase(l2);
            }
            else if (type == MarkupType.Circle)
            {
                Circle c = new Circle(p, Vector3d.ZAxis, Sysvar.Double("VIEWSIZE") * 0.01);
                c.ColorIndex = 30;
                SS.ToDatabase(c);
            }

            // The default empty string skips the label, whose height is half the cross arm.
            if (str != "")
            {
                DBText dbtest = new DBText
                {
                    TextString = str,
                    Position = p,
                    Height = 0.5 * l * 0.025,
                };
                dbtest.ColorIndex = 30;
                SS.ToDatabase(dbtest);
            }
        }

        public static void MarkupDimDistance(this Point3d p, Point3d pt)
        {
            // Points under 0.001 apart get no text, arrows or line.
            if (p.DistanceTo(pt) < 0.001) return;

            using (DBText mtext = new DBText
            {
                TextString = p.DistanceTo(pt).ToString(1),
                Height = Sysvar.Double("VIEWSIZE") * 0.01
            })
            {
                mtext.ColorIndex = 9;
                mtext.Position = p.MidPointTo(pt, 0.5);

                SS.ToDatabase(mtext);
            }

            // curve1 is only a template. One clone tips on pt, pointing away from p. The other
            // sits on p, rotated a further π so it points away from pt.
            using (Polyline curve1 = Curves.FromVertexs(new Point2d(0, 0), new Point2d(-2, -0.5), new Point2d(-2, 0.5), new Point2d(0, 0)))
            {
                Polyline curve2 = curve1.Clone() as Polyline;
                curve2.TransformBy(Matrix3d.Displacement(pt.GetAsVector()));

                double d = p.DistanceTo(pt);

                curve2.Scale(pt, d > 0 ? Math.Min(Sysvar.Double("VIEWSIZE") * 0.02, 0.15 * d) : Sysvar.Double("VIEWSIZE") * 0.02);
                curve2.Rotate(pt, p.GetAngleTo(pt));
                SS.ToDatabase(curve2);

                Polyline curve3 = curve1.Clone() as Polyline;
                curve3.TransformBy(Matrix3d.Displacement(p.GetAsVector()));
                curve3.Scale(p, d > 0 ? Math.Min(Sysvar.Double("VIEWSIZE") * 0.02, 0.15 * d) : Sysvar.Double("VIEWSIZE") * 0.02);
                curve3.Rotate(p, p.GetAngleTo(pt) + Math.PI);
                SS.ToDatabase(curve3);

                SS.ToDatabase(new Line(p, pt));
            }
        }
        public static void MarkupDimRadius(this Point3d p, Point3d pt)
        {
            if (p.DistanceTo(pt) < 0.001) return;
            using (DBText mtext = new DBText
            {
                TextString = p.DistanceTo(pt).ToString(1),
                Height = Sysvar.Double("VIEWSIZE") * 0.01
            })
            {
                mtext.ColorIndex = 9;
                mtext.Position = p.MidPointTo(pt, 0.5);

                SS.ToDatabase(mtext);
            }

            // Only pt gets an arrowhead here. It is scaled and rotated about the origin before
            // being translated, which places it as transforming about pt would.
            Polyline curve1 = Curves.FromVertexs(new Point2d(0, 0), new Point2d(-2, -0.5), new Point2d(-2, 0.5), new Point2d(0, 0));

            double d = p.DistanceTo(pt);

            curve1.Scale(Point3d.Origin, d > 0 ? Math.Min(Sysvar.Double("VIEWSIZE") * 0.02, 0.15 * d) : Sysvar.Double("VIEWSIZE") * 0.02);
            curve1.Rotate(Point3d.Origin, p.GetAngleTo(pt));
            curve1.TransformBy(Matrix3d.Displacement(pt.GetAsVector()));

            SS.ToDatabase(curve1);

            SS.ToDatabase(new Line(p, pt));
        }
        public static void MarkupDimDistance(this List<Point3d> pts)
        {
            // Each consecutive pair is dimensioned, so n points give n-1 dimensions.
            if (pts.Count > 1)
            {
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    var p = pts[i];
                    var pt = pts[i + 1];
                    p.MarkupDimDistance(pt);
                }
            }
        }

        public static void MarkupDistance(this Point3d pnear, Point3d p5)
        {
            // Text height is 20% of the distance rather than view-based, so coincident points give
            // zero-height text.
            DBText mtext1 = new DBText
            {
                TextString = pnear.DistanceTo(p5).ToString(1),
                Height = 0.2 * pnear.DistanceTo(p5)
            };
            mtext1.ColorIndex = 30;
            mtext1.Position = pnear.MidPointTo(p5, 0.5);
            SS.ToDatabase(mtext1);
        }

        public static void DrawLine(this Point3d start, Point3d end, Circle c1 = null, Circle c3 = null)
        {
            double l = Sysvar.Double("VIEWSIZE");

            Line l1 = new Line(start, end) { ColorIndex = 8 };
            SS.ToDatabase(l1);

            if (c1 != null)
            {
                // c1 is recentred on the start. Its radius is the smaller of 2% of VIEWSIZE and
                // 15% of the length, or 2% alone for a near-zero line.
                c1.Center = l1.StartPoint;
                c1.Radius = l1.Length < 0.0000001 ? l * 0.02 : Math.Min(l * 0.02, 0.15 * l1.Length);
                c1.ColorIndex = rand.Next(1, 11);
                SS.ToDatabase(c1);
            }

            if (c3 != null)
            {
                // c3 keeps the centre set by the caller. Only its radius (half of c1's sizing) and
                // colour change.
                c3.Radius = l1.Length < 0.0000001 ? l * 0.01 : new double[] { l * 0.01, 0.075 * l1.Length }.Min();
                c3.ColorIndex = rand.Next(1, 11);
                SS.ToDatabase(c3);
            }

            // Lines under 0.001 get their circles but no arrowhead.
            if (l1.Length < 0.001) return;


            using (Polyline curve = Curves.FromVertexs(new Point2d(0, 0), new Point2d(-2, -0.5), new Point2d(-2, 0.5), new Point2d(0, 0)))
            {

                curve.Rotate(Point3d.Origin, l1.StartPoint.GetAngleTo(l1.EndPoint));
                // Here the larger of 1% of VIEWSIZE and 5% of the length is used, so the head
                // grows on long lines.
                curve.Scale(Point3d.Origin, l1.Length < 0.0000001 ? l * 0.02 : Math.Max(l * 0.01, 0.05 * l1.Length));
                curve.Move(l1.EndPoint.GetAsVector());
                SS.ToDatabase(curve);
            }

        }
    }
}
