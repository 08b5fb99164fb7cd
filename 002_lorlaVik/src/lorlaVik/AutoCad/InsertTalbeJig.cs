/*
 * Shows a preview of a set of entities that follows the cursor while the user picks an insertion
 * point. Sampler stores each acquired point in DragPoint, and WorldDraw then draws every object in
 * jigdbs shifted by that point. The objects are drawn straight from the collection passed in, so
 * their coordinates act as offsets from the cursor.
 */
using System;
using System.Windows;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Colors;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace lorlaVik.AutoCad
{
    public class InsertTalbeJig : DrawJig
    {
        public Point3d DragPoint;
        JigPromptPointOptions moptions;
        public Table JigTable;
        public DBObjectCollection jigdbs;
        Random rand = new Random();

        /// <summary>
        /// Keeps the prompt options and the collection for use by every later Sampler and WorldDraw
        /// call.
        /// </summary>
        public InsertTalbeJig(JigPromptPointOptions options, DBObjectCollection dbs)
        {
            Editor curEd = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            moptions = options;
            jigdbs = dbs;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            Editor curEd = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            WorldGeometry geo = draw.Geometry;
            if (geo != null)
            {
                // Moves by DragPoint's X and Y with Z set to zero. For example, a line end at
                // (2,3) with DragPoint (10,5) is drawn at (12,8).
                geo.PushModelTransform(Matrix3d.Displacement(new ZwSoft.ZwCAD.Geometry.Vector3d(DragPoint.X, DragPoint.Y, 0)));

                foreach (object ob in jigdbs)
                {
                    Entity enx = ob as Entity;
                    geo.Draw(enx.Drawable);
                }

                // Pops the transform pushed above so later drawing is not shifted.
                geo.PopModelTransform();
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult pointResult = prompts.AcquirePoint(moptions);
            // A cancelled or non-point result ends the drag, and DragPoint keeps its last value.
            if (pointResult.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }
            this.DragPoint = pointResult.Value;
            return SamplerStatus.OK;
        }
    }
}
