/*
 * Extension methods that turn extents, entities and points into transient markups. Each one builds
 * a MarkupItem, draws it at once and adds it to the shared MarkupItem.Markups list. Where a
 * ClearWhen argument is offered, it is set on the item as ClearWhenMode. MarkupLeader for entity
 * lists builds frames, clones and connector lines, passes them through the list Markup overload,
 * and then marks the points separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;

namespace lorlaVik.AutoCad.Debug { 
    public static class MarkupExtensions {

        public static void MarkupSimple(this Extents3d e3d,
        int color = 1, TransientDrawingMode trm = TransientDrawingMode.DirectTopmost,MarkupHow mkh= MarkupHow.Highlight, ClearWhen clear = ClearWhen.AnyCommand) 
        {
            // The corner coordinates of the extents become a polyline, so the box is drawn like
            // any other entity.
            var x = e3d.CoordinatesFull().ToPolyline(true);
            x.ColorIndex = color;
            var mki = new MarkupItem(new List<Entity>() { x }, mkh, trm) { ClearWhenMode = clear }; mki.Draw();MarkupItem.Markups.Add(mki);
        }
        /// <summary>
        /// Wraps the single entity in a list and hands it to the list overload.
        /// </summary>
        public static void Markup<T>(this T ent, 
         TransientDrawingMode trm = TransientDrawingMode.DirectTopmost, MarkupHow mkh = MarkupHow.Highlight, ClearWhen clear = ClearWhen.AnyCommand)      where T : Entity
                          => Markup(ent.ConvertToList(),        trm,                                      mkh ,                           clear);
        public static void Markup<T>(this IEnumerable<T> ents, 
         TransientDrawingMode trm = TransientDrawingMode.DirectTopmost, MarkupHow mkh = MarkupHow.Highlight, ClearWhen clear = ClearWhen.AnyCommand) where T : Entity 
        {
            var mki=new MarkupItem(ents.ToList<Entity>(), mkh, trm) { ClearWhenMode = clear };mki.Draw();MarkupItem.Markups.Add(mki);
        }
        public static void MarkupScaling<T>(this List<T> ents, Point3d p, double viewscale = 0.02, double min = -1, double max = -1, 
         TransientDrawingMode trm = TransientDrawingMode.DirectTopmost, MarkupHow mkh = MarkupHow.Highlight, ClearWhen clear = ClearWhen.AnyCommand) where T : Entity
        { var mki = new MarkupItem(ents.ToList<Entity>(), p, viewscale, min, max) {ClearWhenMode=clear };mki.Draw();MarkupItem.Markups.Add(mki);}
        public static void Markup(this List<Point3d> pts, double viewscale = 0.01, double min = -1, double max = -1, short color = 1 ) 
        { var mki = new MarkupItem(pts, viewscale, min, max); mki.Draw(); MarkupItem.Markups.Add(mki); }
        public static void Markup(this Point3d p, double viewscale = 0.02, double min = -1, double max = -1) 
        { var mki = new MarkupItem(p.ConvertToList(), viewscale, min, max); mki.Draw(); MarkupItem.Markups.Add(mki); }

        public static void MarkupLeader(this Point3d p,string strs,string tst="", double viewscale = 0.02, double min = -1, double max = -1 )
        { var mki = new MarkupItem(p, strs, viewscale, tst, min, max); mki.Draw(); MarkupItem.Markups.Add(mki); EDs.Princ("new MarkupLeader: Centroid/Pos=" + mki.ScaleEntity.Centroid.ToXY((mki.ScaleEntity.Position))); }
        public static void MarkupLeader<T>(this List<T> ents, List<Point3d> pts, short color=1, double viewscale = 0.02, double min = -1, double max = -1) where T : Entity
        {
            // Sets the static shared color, so it stays in effect for markups created afterwards.
            MarkupItem.Color = Color.FromColorIndex(ColorMethod.ByAci, color);
                var ms = new List<Entity>();
                // Only pairs up to the shorter list are drawn. With 3 entities and 5 points,
                // points 4 and 5 get no frame but are still marked below.
                for (int e = 0; e < (Maths.Min(ents.Count, pts.Count)); e++) {
                if (ents[e] != null) {
                        // The frame is the bounds grown by 5% of their radius, drawn as a rounded
                        // polyline. For example, a radius of 10 gives an offset of 0.5.
                        var frame = ents[e].Bounds.Value.GetOffset(0.05*ents[e].Bounds.Value.Radius()).ToRoundedPolyline();
                        frame.ColorIndex =color;ms.Add(frame);
                        // A clone goes into the markup rather than the original entity.
                        ms.Add(ents[e].Clone() as Entity);
                    // Near picks the connection point from the frame's four side midpoints.
                    var k =pts[e].Near(frame.BottomCenter(), frame.TopCenter(), frame.MiddleLeft(), frame.MiddleRight());
                    // Points inside the frame get no connector line.
                    if (!pts[e].Inside(frame.Bounds.Value)) {
                        var mkl = new Line(pts[e], k) { ColorIndex = color};ms.Add(mkl);
                    }
                    }
                    
                }
            // Frames, clones and connectors become a single markup item.
            ms.Markup();
                Markup(pts, viewscale, min, max, color);
            }
    }

}
