// Stand-in for the ZwCAD program's own commands LINE, PLINE, CIRCLE, ARC and LIST, only so that the
// jobs get their input drawn and show their results. They draw through the stand-in's database API.
using System;
using System.Text;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using CoreApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace ZwCAD.Host
{
    internal static class CadCommands
    {
        internal static void Register(Action<string, CommandFlags, Action> add)
        {
            add("LINE", CommandFlags.Modal, Line);
            add("PLINE", CommandFlags.Modal, Pline);
            add("CIRCLE", CommandFlags.Modal, Circle);
            add("ARC", CommandFlags.Modal, Arc);
            add("LIST", CommandFlags.UsePickSet, List);
        }

        private static Document Doc => CoreApp.DocumentManager.MdiActiveDocument;

        private static ObjectId Append(Entity e)
        {
            Database db = Doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                e.SetDatabaseDefaults(db);
                ObjectId id = space.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>LINE: a first point, then next points until Enter, each segment a Line.</summary>
        private static void Line()
        {
            PromptPointResult r = Doc.Editor.GetPoint("\nSpecify first point");
            while (r.Status == PromptStatus.OK)
            {
                Point3d from = r.Value;
                r = Doc.Editor.GetPoint(new PromptPointOptions("\nSpecify next point") { AllowNone = true, UseBasePoint = true, BasePoint = from });
                if (r.Status == PromptStatus.OK)
                    Append(new Line(from, r.Value));
            }
        }

        /// <summary>
        /// PLINE: a start point, then vertices until Enter (or *Cancel*); "C" (Close) closes it.
        /// "B" (Bulge) asks a number that becomes the bulge of the next segment (the one to the
        /// next vertex typed, or the closing one): tan(arc angle / 4), positive counter-clockwise,
        /// e.g. 1 for a half circle.
        /// </summary>
        private static void Pline()
        {
            PromptPointResult r = Doc.Editor.GetPoint("\nSpecify start point");
            if (r.Status != PromptStatus.OK) return;
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(r.Value.X, r.Value.Y), 0, 0, 0);
            double bulge = 0;
            while (true)
            {
                var o = new PromptPointOptions("\nSpecify next point") { AllowNone = true, UseBasePoint = true, BasePoint = r.Value };
                o.Keywords.Add("Bulge");
                if (pl.NumberOfVertices > 1) o.Keywords.Add("Close");
                PromptPointResult p = Doc.Editor.GetPoint(o);
                if (p.Status == PromptStatus.Keyword && p.StringResult == "Bulge")
                {
                    PromptDoubleResult b = Doc.Editor.GetDouble(new PromptDoubleOptions("\nBulge of the next segment"));
                    if (b.Status == PromptStatus.OK) bulge = b.Value;
                    continue;
                }
                if (p.Status == PromptStatus.Keyword)
                {
                    pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge);
                    pl.Closed = true;
                    break;
                }
                if (p.Status != PromptStatus.OK) break;
                pl.SetBulgeAt(pl.NumberOfVertices - 1, bulge);
                pl.AddVertexAt(pl.NumberOfVertices, new Point2d(p.Value.X, p.Value.Y), 0, 0, 0);
                bulge = 0;
                r = p;
            }
            if (pl.NumberOfVertices > 1)
                Append(pl);
        }

        /// <summary>CIRCLE: centre, then radius (a number, or a point on the circle).</summary>
        private static void Circle()
        {
            PromptPointResult c = Doc.Editor.GetPoint("\nSpecify center point for circle");
            if (c.Status != PromptStatus.OK) return;
            PromptDoubleResult r = Doc.Editor.GetDistance(new PromptDistanceOptions("\nSpecify radius of circle")
                { BasePoint = c.Value, UseBasePoint = true, AllowZero = false, AllowNegative = false });
            if (r.Status == PromptStatus.OK)
                Append(new Circle(c.Value, Vector3d.ZAxis, r.Value));
        }

        /// <summary>ARC: start, second and end point; the arc runs from start to end through the second point.</summary>
        private static void Arc()
        {
            string[] asks = { "\nSpecify start point of arc", "\nSpecify second point of arc", "\nSpecify end point of arc" };
            var p = new Point3d[3];
            for (int i = 0; i < 3; i++)
            {
                PromptPointResult r = Doc.Editor.GetPoint(asks[i]);
                if (r.Status != PromptStatus.OK) return;
                p[i] = r.Value;
            }
            double ax = p[0].X, ay = p[0].Y, bx = p[1].X, by = p[1].Y, cx = p[2].X, cy = p[2].Y;
            // Twice the signed area of the triangle: positive when the points turn counter-clockwise.
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (Math.Abs(d) < 1e-12)
            {
                Doc.Editor.WriteMessage("\nThe three points are in line: no arc.");
                return;
            }
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            var centre = new Point3d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d,
                (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d, p[0].Z);
            double radius = Math.Sqrt((ax - centre.X) * (ax - centre.X) + (ay - centre.Y) * (ay - centre.Y));
            double start = Angle(centre, p[0]), end = Angle(centre, p[2]);
            // Arcs run counter-clockwise, so clockwise points give the arc from the end point to the start point.
            Append(d > 0 ? new Arc(centre, Vector3d.ZAxis, radius, start, end) : new Arc(centre, Vector3d.ZAxis, radius, end, start));
        }

        private static double Angle(Point3d c, Point3d p) => (Math.Atan2(p.Y - c.Y, p.X - c.X) + 2 * Math.PI) % (2 * Math.PI);

        /// <summary>LIST: every entity of the current space: handle, DXF name, layer, colour, points, bulges, closed, length, area.</summary>
        private static void List()
        {
            Database db = Doc.Database;
            int n = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                {
                    if (id.IsErased || !(tr.GetObject(id, OpenMode.ForRead) is Entity e)) continue;
                    n++;
                    var s = new StringBuilder("\n" + id.ObjectClass.DxfName + "  handle " + id.Handle + "  layer " + e.Layer
                        + "  colour " + (e.ColorIndex == 256 ? "BYLAYER" : e.ColorIndex == 0 ? "BYBLOCK" : e.ColorIndex.ToString()));
                    if (e is Polyline pl)
                        for (int i = 0; i < pl.NumberOfVertices; i++)
                            s.Append("\n  vertex " + Editor.Fmt(pl.GetPoint3dAt(i)) + (pl.GetBulgeAt(i) != 0 ? "  bulge " + Editor.Num(pl.GetBulgeAt(i)) : ""));
                    else if (e is Circle c)
                        s.Append("\n  centre " + Editor.Fmt(c.Center) + "  radius " + Editor.Num(c.Radius));
                    else if (e is Arc a)
                        s.Append("\n  centre " + Editor.Fmt(a.Center) + "  radius " + Editor.Num(a.Radius) + "  start " + Editor.Fmt(a.StartPoint)
                            + "  end " + Editor.Fmt(a.EndPoint));
                    else if (e is Curve cv)
                        s.Append("\n  start " + Editor.Fmt(cv.StartPoint) + "  end " + Editor.Fmt(cv.EndPoint));
                    if (e is Curve curve)
                    {
                        bool closed = curve is Circle || curve.Closed;
                        s.Append("\n  closed " + (closed ? "yes" : "no") + "  length "
                            + Editor.Num(curve.GetDistanceAtParameter(curve.EndParam) - curve.GetDistanceAtParameter(curve.StartParam))
                            + (closed ? "  area " + Editor.Num(curve.Area) : ""));
                    }
                    Doc.Editor.WriteMessage(s.ToString());
                }
                tr.Commit();
            }
            Doc.Editor.WriteMessage("\n" + n + " entities\n");
        }
    }
}
