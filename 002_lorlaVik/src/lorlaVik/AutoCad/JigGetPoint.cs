/*
 * Drags clones of a set of entities so that a chosen base point follows the cursor. The
 * constructor clones the input and converts the base point with the current UCS matrix. Each
 * Sampler call turns the vector from the base point to the cursor into the XForm displacement.
 * WorldDraw then draws the clones under that transform, so the caller's own objects are never
 * moved.
 */
using System;
using System.Windows;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Colors;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace lorlaVik.AutoCad
{
    public class JigGetPoint : DrawJig
    {
        public Point3d dragPoint;
        public Point3d basePoint;
        JigPromptPointOptions moptions;
        public DBObjectCollection IncreaseEnts;
        Random rand = new Random();
        Matrix3d XForm;
        /// <summary>
        /// Read once when the jig is created, so a later UCS change does not affect this jig.
        /// </summary>
        public Matrix3d UCS = Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;

        public JigGetPoint(DBObjectCollection in_IncreaseEnts, Point3d bspt, JigPromptPointOptions options)
        {
            moptions = options;
            IncreaseEnts = new DBObjectCollection();
            foreach (DBObject ob in in_IncreaseEnts)
            {
                // A clone that is not an Entity is added as null and is skipped when drawing.
                IncreaseEnts.Add(ob.Clone() as Entity);
            }
            // Converts the UCS point with the UCS matrix into the same frame as the points
            // compared with it in Sampler.
            basePoint = bspt.TransformBy(UCS);
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            Editor curEd = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            WorldGeometry geo = draw.Geometry;
            if (geo != null)
            {
                // This shifts by the offset from basePoint to the drag point, as computed in
                // Sampler.
                geo.PushModelTransform(XForm);

                foreach (object ob in IncreaseEnts)
                {
                    Entity enx = ob as Entity;
                    // Skips the null entries left by non-Entity clones.
                    if (enx == null)
                        continue;
                    geo.Draw(enx);
                }

                geo.PopModelTransform();
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult pointResult = prompts.AcquirePoint(moptions);
            if (pointResult.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }
            this.dragPoint = pointResult.Value;
            // For basePoint (1,1,0) and a cursor at (6,3,0), XForm moves everything by (5,2,0), so
            // the base point lands under the cursor.
            XForm = Matrix3d.Displacement(basePoint.GetVectorTo(dragPoint));
            return SamplerStatus.OK;
        }
    }
}
