/*
 * Previews an offset of a set of curves toward the side the cursor is on, and returns the picked
 * side point. OffsetGetPoint builds the jig, runs Editor.Drag and copies the final dragPoint back
 * on success. During the drag, Sampler stores the cursor point. WorldDraw finds the curve
 * Dists.Nearest gives for that point and measures the offset distance from it. It then draws
 * either the unmodified clones or grey offset copies, using one shared side or each curve's own
 * side, and moves the rubber-band base point onto the curve for the next sample.
 */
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
    public class JigOffsetGetPoint : DrawJig
    {
        public Point3d dragPoint;
        JigPromptPointOptions moptions;
        public DBObjectCollection IncreaseEnts;
        /// <summary>
        /// When false, one side chosen on the nearest curve is used for every curve; when true,
        /// each curve chooses its own side.
        /// </summary>
        bool individual;
        bool EndLine;

        public static PromptStatus OffsetGetPoint(DBObjectCollection objs, ref Point3d pt, bool vie = true)
        {
            Editor curEd = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointOptions offsetptopt = new PromptPointOptions(vie ? "\nChọn phía offset " : "\nSelect side to offset ");
            // Lets the user answer with Enter instead of a point; any status other than OK is
            // passed back to the caller.
            offsetptopt.AllowNone = true;
            var jigoffsetpt = new JigOffsetGetPoint(objs, JigUtilities.ToJPPO(offsetptopt), false, true);
            var offsetptres = curEd.Drag(jigoffsetpt);
            if (offsetptres.Status == PromptStatus.OK)
            {
                // pt is only written on OK, so after a cancel the caller's value is unchanged.
                pt = jigoffsetpt.dragPoint;
            }
            return offsetptres.Status;
        }

        public JigOffsetGetPoint(DBObjectCollection in_IncreaseEnts, JigPromptPointOptions options, bool _individual = false, bool _endline = false)
        {
            individual = _individual;
            EndLine = _endline;
            moptions = options;
            IncreaseEnts = new DBObjectCollection();
            foreach (DBObject ob in in_IncreaseEnts)
            {
                // Works on clones so the preview offsets never touch the caller's objects.
                IncreaseEnts.Add(ob.Clone() as Entity);
            }
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            try
            {
                WorldGeometry geo = draw.Geometry;
                if (geo == null)
                    return false;
                var cs = Dists.Nearest(IncreaseEnts, dragPoint) as Curve;
                var cpt = cs.GetClosestPointTo(dragPoint, false);
                // These options are the ones Sampler passes to AcquirePoint, so the next sample
                // draws the rubber band from the closest point on the nearest curve to the cursor.
                moptions.BasePoint = cpt;
                moptions.UseBasePoint = true;
                moptions.Cursor = CursorType.RubberBand;
                var dist = cpt.DistanceTo(dragPoint);
                // If the cursor is within 0.001 of the curve there is no usable distance, so only
                // the unmodified clones are shown.
                if (dist < 0.001)
                {
                    foreach (var ob in IncreaseEnts)
                    {
                        geo.Draw(ob as Drawable);
                    }
                    return true;
                }
                if (!individual)
                {
                    // Both signs are tried because which side a positive offset lands on depends
                    // on the curve's direction.
                    var firstoffsetmoes = cs.GetFirstOffsetCurve(dist);                    
                    var firstoffsetles = cs.GetFirstOffsetCurve(-dist);
                    if (firstoffsetmoes != null && firstoffsetles != null)
                    {
                        // For example, with the cursor 2 units off the curve, dist is 2. If the +2
                        // copy is about 4 away from the cursor and the −2 copy about 0 away, dist
                        // becomes −2.
                        if (firstoffsetmoes.MinDist(dragPoint) > firstoffsetles.MinDist(dragPoint))
                            dist = -dist;
                        // The same signed distance is applied to every curve, so the side is taken
                        // relative to each curve's direction, not to the cursor.
                        foreach (var ob in IncreaseEnts)
                        {
                            var foc = ((Curve)ob).GetFirstOffsetCurve(dist);
                            if (foc != null)
                            {
                                foc.ColorIndex = 8;
                                geo.Draw(foc as Drawable);
                            }
                        }
                    }
                }
                else
                {
                    // The distance still comes from the nearest curve, but each curve keeps
                    // whichever of its two offsets MinDist reports as closer to the cursor.
                    foreach (var ob in IncreaseEnts)
                    {
                        Curve curve = ob as Curve;
                        if (curve == null)
                            continue;
                        var firstoffsetmoes = curve.GetFirstOffsetCurve(dist);
                        var firstoffsetles = curve.GetFirstOffsetCurve(-dist);
                        Curve ucaigiday = firstoffsetmoes;
                        if (firstoffsetles.MinDist(dragPoint) < firstoffsetmoes.MinDist(dragPoint))
                            ucaigiday = firstoffsetles;
                        if (ucaigiday != null)
                        {
                            ucaigiday.ColorIndex = 8;
                            geo.Draw(ucaigiday);
                        }
                    }
                }
            }
            catch
            {

            }
            // This is also reached after an exception in the preview is caught, so the frame ends
            // without an error reaching the drag.
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Uses the base point and rubber-band cursor that the previous WorldDraw placed in
            // moptions.
            PromptPointResult pointResult = prompts.AcquirePoint(moptions);
            if (pointResult.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }
            this.dragPoint = pointResult.Value;
            return SamplerStatus.OK;
        }
    }
}
