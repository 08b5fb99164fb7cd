/*
 * Debug-only markup for entities, active only while EDs.notdevelop is false. One helper recolors
 * an entity and can attach xdata. The other draws a colored rectangle around the entity's bounds.
 */
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;

using lorlaVik.IO;

namespace lorlaVik.AutoCad
{
    public static class Debugs
    {
        public static void MarkupOnDebug(this Entity ent, short clindex = 1, string appname = "", params object[] objs)
        {
            // When EDs.notdevelop is true, both methods do nothing.
            if (!EDs.notdevelop)
            {


                Dimension dim = ent as Dimension;
                if (dim != null)
                {
                    dim.Dimclrt = Color.FromColorIndex(ColorMethod.ByAci, clindex);
                }
                ent.ColorIndex = clindex;
                // Xdata is attached only when an app name is given and objs is not null.
                if (appname != "" && objs != null)
                {
                    ent.AddXdata(appname, objs);
                }
            }
        }

        public static void FrameOnDebug(this Entity ent, short clindex = 1, string appname = "", params object[] objs)
        {
            if (!EDs.notdevelop)
            {

                // Entities without bounds get no frame. The rectangle built from the extents is
                // passed to SS.ToDatabase.
                if (ent.Bounds.HasValue)
                {
                    Polyline pl = Curves.FromExtents(ent.Bounds.Value, true);
                    pl.ColorIndex = clindex;
                    SS.ToDatabase(pl);
                }
            }

        }


    }
}
