/*
 * Wraps editor prompts and selection calls into helpers that return ObjectId lists, single ids or
 * ObjectIdCollections, and hand back an empty result or ObjectId.Null when the prompt does not
 * finish with OK. Filter criteria arrive as a flat params array of alternating DXF codes and
 * values, which the private ToSelectionFilter turns into a SelectionFilter used by the select,
 * select-all and crossing helpers. The crossing helpers first check that the given geometry has
 * extent and return an empty list otherwise. The overloads without an editor argument use
 * Curs.Editor and can pass results through Gets.RejectOnOffLayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;

namespace lorlaVik.AutoCad
{
    public static class Selects
    {
        public static List<ObjectId> Select(this Editor ed, params object[] pairs)
        {
            PromptSelectionResult psr;
            // Fewer than two items cannot form a code/value pair, so the prompt runs with no
            // filter at all.
            if (pairs == null || pairs.Length < 2)
            {
                psr = ed.GetSelection();
            }
            else
            {
                var sf = pairs.ToSelectionFilter();
                psr = ed.GetSelection(sf);
            }
            // Starts empty so a cancelled or failed prompt returns an empty list rather than null.
            List<ObjectId> ids = new List<ObjectId>();
            if (psr.Status == PromptStatus.OK)
            {
                ids = psr.Value.GetObjectIds().ToList();
            }
            return ids;
        }

        public static ObjectId GetEntity(this Editor ed, string mes = "", string SetRejectMessage = "", params Type[] pairs)
        {
            // A null or empty message falls back to the default prompt text.
            PromptEntityOptions peo = new PromptEntityOptions(mes == "" || mes == null ? "\nSelect entity: " : mes);
            if (pairs != null && pairs.Any())
            {
                // The reject message is set before any AddAllowedClass call, which the
                // entity-prompt API requires. With no custom message, types Line and Arc give
                // "Using Line, Arc only".
                peo.SetRejectMessage(SetRejectMessage != "" && SetRejectMessage != null ? SetRejectMessage : "Using " + string.Join(", ", pairs.Select(x => x.Name)) + " only");
                foreach (var item in pairs)
                {
                    // Sealed types must match exactly, while non-sealed types also accept derived
                    // classes.
                    peo.AddAllowedClass(item, item.IsSealed);
                }
            }
            var res = ed.GetEntity(peo);
            if (res.Status == PromptStatus.OK)
            {
                return res.ObjectId;
            }
            return ObjectId.Null;
        }

        private static SelectionFilter ToSelectionFilter(this object[] pairs)
        {
            List<TypedValue> pairsTv = new List<TypedValue>();
            // Walks the array two at a time, and every code must be a boxed int or the cast
            // throws. Code -3 has no value, so it is added alone and i steps back by one to
            // resync. Example: {0,"LINE",-3,1001,"APP"} gives (0,"LINE"), then -3, then
            // (1001,"APP").
            for (int i = 0; i < pairs.Length - 1; i += 2)
            {
                if ((int)pairs[i] == -3)
                {
                    pairsTv.Add(new TypedValue((int)pairs[i]));
                    i -= 1;
                }
                else
                {
                    pairsTv.Add(new TypedValue((int)pairs[i], pairs[i + 1]));
                }
            }
            return new SelectionFilter(pairsTv.ToArray());
        }

        public static ObjectId SelectSingle(this Editor ed, params object[] pairs)
        {
            PromptSelectionOptions pso = new PromptSelectionOptions();
            // SingleOnly ends the prompt after one pick, so at most the first id is returned.
            pso.SingleOnly = true;
            PromptSelectionResult psr;
            if (pairs != null && pairs.Length > 1)
            {
                SelectionFilter sf = pairs.ToSelectionFilter();
                psr = ed.GetSelection(pso, sf);
            }
            else
            {
                psr = ed.GetSelection(pso);
            }
                
            if (psr.Status == PromptStatus.OK)
            {
                return psr.Value.GetObjectIds().FirstOrDefault();
            }
            return ObjectId.Null;
        }
        public static List<ObjectId> SelectAll(this Editor ed, params object[] pairs)
        {
            // The filter is always built here, so an empty pairs array yields a filter with no
            // conditions.
            SelectionFilter sf = pairs.ToSelectionFilter();
            return MIVELIA.CadHost.CadHost.SelectAll(ed, sf).IDS().ToList();
        }

        /// <summary>
        /// 获取已存在的选择集
        /// </summary>
        public static List<ObjectId> GetImpiled(this Editor ed)
        {
            return ed.SelectImplied().IDS().ToList();
        }

        public static List<ObjectId> SelectCrossingPolygon(this Editor ed, Point3d p1, Point3d p2,params object[] pairs)
        {
            // Both corners feed one extents, so their order does not matter.
            Extents3d extents3d = new Extents3d(p1, p1);
            extents3d.AddPoint(p2);
            // Skips the call when the extents fail HasWidthHeight at 1e-05, and returns an empty
            // list.
            if (extents3d.HasWidthHeight(1e-05))
            {
                return ed.SelectCrossingPolygon(extents3d.CoordinatesFull().ToCollection(), pairs.ToSelectionFilter()).IDS().ToList();
            }
            return new List<ObjectId>();
        }
        public static List<ObjectId> SelectCrossingWindow(this Editor ed, Point3d p1, Point3d p2, params object[] pairs)
        {
            // Corners closer than 0.001 in 2D give an empty list without querying.
            if (p1.Dist2d(p2) > 0.001)
            {
                return ed.SelectCrossingWindow(p1, p2, pairs.ToSelectionFilter()).IDS().ToList();
            }
            return new List<ObjectId>();
        }

        public static List<ObjectId> SelectCrossingPolygon(this Editor ed, Point3dCollection pts, params object[] pairs)
        {
            // Needs more than three points. The polygon is closed by appending the first point
            // when Last(1) lies farther than 1e-05 from it, and this changes the caller's
            // collection.
            if (pts.Count > 3)
            {
                if (pts.Last(1).Dist2d(pts.First()) > 1e-05)
                    pts.Add(pts.First());
                return ed.SelectCrossingPolygon(pts, pairs.ToSelectionFilter()).IDS().ToList();
            }
            return new List<ObjectId>();
        }
        public static List<ObjectId> SelectCrossingPolygon(this Editor ed, Extents3d eds, params object[] pairs)
        {
            return ed.SelectCrossingPolygon(eds.CoordinatesFull().ToCollection(), pairs);
        }


        public static List<ObjectId> SelectAll<T>(this Editor ed, Func<T, Boolean> predicate, params object[] pairs) where T : Entity
        {
            // Filters the ids from SelectAll through the Where overload that applies the predicate
            // as type T.
            return SelectAll(ed, pairs).Where(predicate);
        }

        public static List<ObjectId> Select<T>(this Editor ed, Func<T, Boolean> predicate, params object[] pairs) where T : Entity
        {
            return Select(ed, pairs).Where(predicate);
        }

        public static ObjectIdCollection SelectSkipOfflayer(this Editor ed, params object[] pairs)
        {
            return Gets.RejectOnOffLayer(Select(ed, pairs).ToCollection());
        }

        public static ObjectIdCollection SelectSingle(SelectionFilter sf, bool ejectOffLayer = true)
        {
            Editor ed = Curs.Editor;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.SingleOnly = true;
            // Prompts on Curs.Editor, not an editor passed in; an empty collection means nothing
            // was picked.
            PromptSelectionResult psr = ed.GetSelection(pso, sf);
            if (psr.Status == PromptStatus.OK)
            {
                if (ejectOffLayer == false)
                    return psr.IDS();
                else
                    return Gets.RejectOnOffLayer(psr.IDS());
            }
            return new ObjectIdCollection();
        }

        public static ObjectIdCollection Select(bool ejectOffLayer = true)
        {
            PromptSelectionResult psr = Curs.Editor.GetSelection();
            if (psr.Status == PromptStatus.OK)
            {
                // Passing false returns the ids unchanged; otherwise they go through
                // Gets.RejectOnOffLayer.
                if (ejectOffLayer == false)
                    return psr.IDS();
                else
                    return Gets.RejectOnOffLayer(psr.IDS());
            }
            return new ObjectIdCollection();
        }


    }
}
