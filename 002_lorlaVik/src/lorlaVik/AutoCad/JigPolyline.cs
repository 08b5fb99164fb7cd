/*
 * Previews a polyline while the user picks points: it draws the vertices picked so far, a segment
 * from the last vertex to the cursor and, when closing is asked for, a segment from the first
 * vertex to the cursor. The constructor fixes the prompt text, base point and keywords from how
 * many points exist at that moment, so a caller has to build a new jig after each change to the
 * list. Sampler stores each cursor position in dragPoint, and WorldDraw reads it to draw the
 * moving segments.
 */
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;


namespace lorlaVik.AutoCad
{
    public class JigPolyline : DrawJig
    {
        public Point3d dragPoint = new Point3d();
        public Point3d basePoint = new Point3d();
        private List<Point3d> pts = new List<Point3d>();

        private JigPromptPointOptions moptions;

        private bool needtoclose;
        public JigPolyline(List<Point3d> _pts,bool _needtoclose = false)
        {
            needtoclose = _needtoclose;
            // The caller's list is kept by reference, so points the caller adds later show up in
            // the preview.
            pts = _pts;
            moptions = new JigPromptPointOptions(
                pts.Count == 0 ?
                "\nSpecify start point" : "\nSpecify next point or ");

            // A bare Enter gives a non-OK status, which Sampler turns into Cancel, so the input
            // loop ends.
            moptions.UserInputControls = UserInputControls.NullResponseAccepted;

            if (pts.Count > 0)
            {
                moptions.BasePoint = pts.Last();
                moptions.UseBasePoint = true;
                moptions.Keywords.Add("Undo");

                // Close is offered only from three vertices on, the fewest that make a closed
                // shape.
                if (pts.Count > 2)
                {
                    moptions.Keywords.Add("Close");
                    moptions.Keywords.Default = "Close";
                }

            }
            else
            {
                moptions.Keywords.Add("Select");
                moptions.Keywords.Default = "Select";

                // Last is offered only after an earlier run stored at least two points.
                if (JigPolylineExtensions.SuccessGetPTS.Count > 1)
                {
                    moptions.Keywords.Add("Last");
                }
            }

        }
        protected override bool WorldDraw(WorldDraw draw)
        {
            var ed = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var a = draw.Geometry;
            if (a != null)
            {
                if (pts.Count > 1)
                {

                    a.DrawPLine(pts.ToArray());
                    // The closing segment is drawn only once there are two or more vertices.
                    if (needtoclose)
                    {
                        a.DrawPLine(pts.First(), dragPoint);
                    }
                    
                }

                if (pts.Count > 0)
                {
                    a.DrawPLine(pts.Last(), dragPoint);
                }

            }
            return true;

        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            var r = prompts.AcquirePoint(moptions);

            // Any status other than OK cancels the drag.
            if (r.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }

            dragPoint = r.Value;

            return SamplerStatus.OK;
        }

    }
}
