/*
 * Turns a PromptPointOptions into jig prompt options for a point, distance or angle by copying its
 * message, keywords, base point and null-response setting, and defines two DrawJig classes that
 * use such options. MoveAndExtendJig draws clones of a boundary curve and a line, and draws a
 * further copy of the line when Ents.MoveAndExtend succeeds with the vector from the base point to
 * the dragged point. RotateJig gets an angle in Sampler, and WorldDraw then draws its entities
 * rotated by that angle about the base point. WorldDraw reads values that Sampler sets, so each
 * sample has to come before the draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace lorlaVik.AutoCad
{


    public static class JigUtilities
    {

        public static JigPromptPointOptions ToJPPO(this PromptPointOptions ppo)
        {
            var res = new JigPromptPointOptions(ppo.Message);
            // Keywords are copied only when there are any, so an empty keyword list leaves the new
            // options' keyword settings at their defaults.
            if (ppo.Keywords.Count > 0)
            {
                foreach (ZwSoft.ZwCAD.EditorInput.Keyword kw in ppo.Keywords)
                {
                    res.Keywords.Add(kw.GlobalName, kw.LocalName, kw.DisplayName);
                }
                res.AppendKeywordsToMessage = ppo.AppendKeywordsToMessage;
                if (ppo.Keywords.Default != null)
                    res.Keywords.Default = ppo.Keywords.Default;
            }
            if (ppo.UseBasePoint)
            {
                // With a base point set, the cursor is a rubber band line drawn from that point to
                // the cursor.
                res.Cursor = CursorType.RubberBand;
                res.BasePoint = ppo.BasePoint;
                res.UseBasePoint = true;
            }
            if (ppo.AllowNone)
                res.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;

            return res;
        }
        public static JigPromptDistanceOptions ToJPDO(this PromptPointOptions ppo)
        {
            var res = new JigPromptDistanceOptions(ppo.Message);
            if (ppo.Keywords.Count > 0)
            {
                foreach (ZwSoft.ZwCAD.EditorInput.Keyword kw in ppo.Keywords)
                {
                    res.Keywords.Add(kw.GlobalName, kw.LocalName, kw.DisplayName);
                }
                res.AppendKeywordsToMessage = ppo.AppendKeywordsToMessage;
                if (ppo.Keywords.Default != null)
                    res.Keywords.Default = ppo.Keywords.Default;
            }
            if (ppo.UseBasePoint)
            {
                res.Cursor = CursorType.RubberBand;
                res.BasePoint = ppo.BasePoint;
                res.UseBasePoint = true;
            }
            if (ppo.AllowNone)
                res.UserInputControls = UserInputControls.NullResponseAccepted;
            // The OR keeps NullResponseAccepted when AllowNone set it and adds Accept3dCoordinates
            // in every case.
            res.UserInputControls |= UserInputControls.Accept3dCoordinates;
            return res;
        }
        public static JigPromptAngleOptions ToJPAO(this PromptPointOptions ppo)
        {
            var res = new JigPromptAngleOptions(ppo.Message);
            if (ppo.Keywords.Count > 0)
            {
                foreach (ZwSoft.ZwCAD.EditorInput.Keyword kw in ppo.Keywords)
                {
                    res.Keywords.Add(kw.GlobalName, kw.LocalName, kw.DisplayName);
                }
                res.AppendKeywordsToMessage = ppo.AppendKeywordsToMessage;
                if (ppo.Keywords.Default != null)
                    res.Keywords.Default = ppo.Keywords.Default;
            }
            if (ppo.UseBasePoint)
            {
                res.Cursor = CursorType.RubberBand;
                res.BasePoint = ppo.BasePoint;
                res.UseBasePoint = true;
            }
            if (ppo.AllowNone)
                res.UserInputControls = UserInputControls.NullResponseAccepted;
            res.UserInputControls |= UserInputControls.Accept3dCoordinates;
            return res;
        }
    }
    public class MoveAndExtendJig : DrawJig
    {
        public Point3d dragPoint;
        public Point3d basePoint;
        private JigPromptPointOptions moptions;
        public Line IncreaseEnt;
        private Curve BoundEnt;
        private Matrix3d XForm;
        public Matrix3d UCS = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
        public MoveAndExtendJig(Entity BoundEnt, Entity IncreaseEnt, Point3d bspt, JigPromptPointOptions options)
        {
            moptions = options;
            // The jig works on clones, so the caller's entities are not changed while dragging;
            // the as cast gives null if the entity is not a Line or Curve.
            this.IncreaseEnt = IncreaseEnt.Clone() as Line;
            this.BoundEnt = BoundEnt.Clone() as Curve;
            // Maps the base point from UCS to world coordinates.
            basePoint = bspt.TransformBy(UCS);
        }
        Random rand = new Random();
        protected override bool WorldDraw(WorldDraw draw)
        {
            var ed = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var g = draw.Geometry;
            if (g != null)
            {
                IncreaseEnt.ColorIndex = rand.Next(1, 11);
                // A new clone each redraw means every move starts from the unchanged IncreaseEnt,
                // so offsets do not build up from one frame to the next.
                var IEnt = IncreaseEnt.Clone() as Line;
                BoundEnt.ColorIndex = rand.Next(1, 11);
                g.Draw(BoundEnt.Drawable);
                if (Ents.MoveAndExtend(IEnt, BoundEnt, basePoint.GetVectorTo(dragPoint), Intersect.ExtendThis))
                {
                    g.PushModelTransform(Matrix3d.Identity);
                    g.Draw(IEnt.Drawable);

                    g.PopModelTransform();
                    // After a successful extend, dragPoint holds the midpoint of the drawn line
                    // until the next Sampler call overwrites it.
                    dragPoint = Coords.MidPoint(IEnt.StartPoint, IEnt.EndPoint);
                }
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {

            var pres = prompts.AcquirePoint(moptions);
            // Any status other than OK, including a keyword or an empty reply, ends the jig as
            // cancelled.
            if (pres.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            dragPoint = pres.Value;
            XForm = Matrix3d.Displacement(basePoint.GetVectorTo(dragPoint));
            return SamplerStatus.OK;
        }
    }

    public class RotateJig : DrawJig
    {
        public Point3d basePoint;
        public Point3d dragPoint;
        private Matrix3d xform;
        private List<Entity> entities;
        private JigPromptAngleOptions options;
        public PromptDoubleResult Result;

        public RotateJig(DBObjectCollection ents, Point3d basePoint, JigPromptAngleOptions options)
        {
            this.basePoint = basePoint;
            entities = ents.ToList<Entity>(null);
            this.options = options;
        }

        public Matrix3d Transform { get => xform; }

        protected override bool WorldDraw(WorldDraw draw)
        {
            var g = draw.Geometry;

            // The angle is in radians and the rotation is about the world Z axis through
            // basePoint; for example, a value of π/2 turns the entities a quarter turn
            // counterclockwise around basePoint.
            xform = Matrix3d.Rotation(Result.Value, Vector3d.ZAxis, basePoint);
            g.PushModelTransform(xform);
            foreach (Entity e in entities)
                g.Draw(e);
            g.PopModelTransform();
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            Result = prompts.AcquireAngle(options);
            // The status of the angle prompt is kept in Result and is not turned into a
            // SamplerStatus, so the sampler reports OK even when the prompt was cancelled.
            return SamplerStatus.OK;
        }

    }

}
