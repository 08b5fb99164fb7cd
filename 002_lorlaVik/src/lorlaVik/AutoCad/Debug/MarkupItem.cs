/*
 * Builds temporary on-screen markers that are never added to the drawing database. It can frame or
 * band given entities, put circles on points, or draw text callouts with a leader. Draw hands them
 * to the TransientManager and hooks document events. ViewChanged rescales the ScaleEntities group
 * to the current view size, while m_mrkers keep their size. CommandWillStart may call Clear, which
 * erases and disposes the markers and unhooks the events. The static Markups list and Color are
 * shared by every instance. Callout placement reads Markups to steer new leaders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.DatabaseServices.Filters;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.GraphicsInterface;
namespace lorlaVik.AutoCad.Debug
{
    public class MarkupItem
    {
        /// <summary>
        /// ACI color index 1, applied when each marker is built. Changing it affects only markers
        /// built afterwards.
        /// </summary>
        public static Color Color = Color.FromColorIndex(ColorMethod.ByAci, 1);

        /// <summary>
        /// Constructors do not add themselves here. Callers register items, and the text
        /// constructor reads this list to place its leader.
        /// </summary>
        public static List<MarkupItem> Markups = new List<MarkupItem>();

        public ClearWhen ClearWhenMode;

        public List<string> ClearCommands = new List<string>();

        public MarkupHow MarkupHowMode = MarkupHow.Highlight;

        /// <summary>
        /// Used for every AddTransient call in Draw. Only the Highlight and Leader cases of the
        /// list constructor replace it.
        /// </summary>
        public TransientDrawingMode TransientDrawingMode = TransientDrawingMode.DirectTopmost;

        /// <summary>
        /// Fraction of VIEWSIZE that sets marker size. See GetScale.
        /// </summary>
        public double ViewScale = 0.01;

        /// <summary>
        /// A value of 1e-5 or below means no upper clamp. The same rule applies to MinScale.
        /// </summary>
        public double MaxScale = -1;

        public double MinScale = -1;

        /// <summary>
        /// Markers drawn at a fixed size, which the view-change handler leaves untouched.
        /// </summary>
        private List<Entity> m_mrkers = new List<Entity>();

        /// <summary>
        /// Entity groups that Doc_ViewChanged rescales whenever the view changes.
        /// </summary>
        public List<EntsTransform> ScaleEntities = new List<EntsTransform>();

        public EntsTransform ScaleEntity = new EntsTransform();

        /// <summary>
        /// The same collection must go to AddTransient, UpdateTransient and EraseTransient so they
        /// all address the same viewports.
        /// </summary>
        private ZwSoft.ZwCAD.Geometry.IntegerCollection intColl = new ZwSoft.ZwCAD.Geometry.IntegerCollection();

        public MarkupItem()
        {
        }

        /// <summary>
        /// MinScale and MaxScale are still -1 when GetScale runs here, so marker sizes in this
        /// constructor are never clamped.
        /// </summary>
        public MarkupItem(List<Entity> ents, MarkupHow mkh = MarkupHow.Highlight,
            TransientDrawingMode transientDrawingMode = TransientDrawingMode.Highlight)
        {
            switch (mkh)
            {
                case MarkupHow.Rectangle:
                    foreach (var ent in ents)
                    {
                        if (ent.Bounds.HasValue)
                        {
                            var ext = ent.Bounds.Value;
                            // The margin is the smaller of twice the view scale and an eighth of
                            // width plus height. With VIEWSIZE 1000 and ViewScale 0.01, the first
                            // is 20. For a 40 by 20 entity, the second is 7.5, so the box grows by
                            // 7.5.
                            ext = ext.GetOffset(Math.Min(GetScale(ViewScale) * 2, 0.125 * (ext.Width() + ext.Height())));
                            var pl = ext.ToPolyline(true);
                            pl.Color = Color;
                            m_mrkers.Add(pl);
                        }
                    }
                    break;

                case MarkupHow.Offset:
                    foreach (var ent in ents)
                    {
                        // Non-curves are skipped. Working on a clone keeps the caller's curve
                        // unchanged.
                        var cv = ent.Clone() as Curve;
                        if (cv == null)
                            continue;
                        if (cv.Bounds.HasValue)
                        {
                            var pts = cv.Coordinates();
                            var ext = cv.Bounds.Value;
                            var offsetD = Math.Min(GetScale(ViewScale), 0.05 * (ext.Width() + ext.Height()));
                            if (offsetD < 1e-3)
                                continue;
                            List<Curve> offcvs = new List<Curve>();
                            // First and last points within 1e-3 count as closed, so whatever
                            // GetTwoOffset returns is added directly.
                            if (pts[0].Dist2d(pts[pts.Count - 1]) < 1e-3)
                            {
                                m_mrkers.Add(cv.GetTwoOffset(offsetD));
                                continue;
                            }
                            else
                            {
                                if (pts.Count > 1)
                                {
                                    // Each open end is extended outward by offsetD along its end
                                    // segment, so the band reaches past the curve's ends.
                                    pts.Insert(0, pts[0] + pts[1].GetVectorTo(pts[0]).GetNormal() * offsetD);
                                    pts.Add(pts[pts.Count - 1] + pts[pts.Count - 2].GetVectorTo(pts[pts.Count - 1]).GetNormal() * offsetD);
                                }
                                offcvs = Curves.FromVertexs(pts.ToArray()).GetTwoOffset(offsetD);
                            }
                            // The first offset's vertices followed by the second's in reverse
                            // order trace one loop around the curve, and this loop is closed into
                            // a band.
                            if (offcvs.Count == 2)
                            {
                                pts = offcvs[0].Coordinates();
                                pts.Add(offcvs[1].Coordinates().Reverse());

                                var ply = Curves.FromVertexs(pts.ToArray());
                                ply.Closed = true;
                                ply.Color = Color;
                                m_mrkers.Add(ply);
                            }
                        }
                    }
                    break;
                case MarkupHow.Highlight:
                    foreach (var ent in ents)
                    {
                        // The caller's own entities are added, not copies. ClearMarkers later
                        // disposes them.
                        m_mrkers.Add(ent);
                        this.TransientDrawingMode = transientDrawingMode;
                    }
                    break;
                // Adds one empty transform per entity and takes no geometry from ents.
                case MarkupHow.Leader:
                    foreach (var ent in ents)
                    {
                        this.ScaleEntities.Add(new EntsTransform() { });
                        this.TransientDrawingMode = transientDrawingMode;
                    }
                    break;
                case MarkupHow.Cloud:
                    {
                        break;
                    }
                case MarkupHow.RoundRectangle:
                    break;

                default:
                    // Any other mode stores a clone of the list, leaving the originals untouched.
                    this.m_mrkers = ents.Clone();
                    break;
            }
            this.MarkupHowMode = mkh;
        }

        /// <summary>
        /// Builds a boxed text callout with a leader and a point circle at the origin, then moves
        /// it to pos. The result goes into ScaleEntity so the view-change handler can rescale it.
        /// If every line is blank or the text has no extent, nothing is added and HasEntity stays
        /// false.
        /// </summary>
        public MarkupItem(Point3d pos, string strs, double vscale = 0.01, string sts = "", double min = -1,
            double max = -1)
        {
            this.ViewScale = vscale;
            this.MaxScale = max;
            this.MinScale = min;
            var scale = GetScale(vscale);
            List<Entity> textEnts = new List<Entity>();
            int k = 0;
            // Blank lines are skipped without using a row. With scale 10, kept lines sit at y = 0,
            // -12 and -24.
            foreach (var item in strs.Split(new[] { "\n" }, StringSplitOptions.None))
            {
                if (item.Trim() == "")
                    continue;
                var txt = new DBText(); txt.TextString = item.Trim(); txt.Height = Math.Max(0.001, scale);
                txt.Position = ZwSoft.ZwCAD.Geometry.Point3d.Origin.Move(0, -k++ * 1.2 * scale);
                if (sts != "")
                {
                    txt.SetTextStyle(sts, false, "", "Arial.ttf");
                }
                textEnts.Add(txt);
            }

            var ext = textEnts.GetExtents();
            if (textEnts.Count > 0 && ext.Width() > 1e-3 && ext.Height() > 1e-3)
            {
                double offset = 1.5;

                var ptTR = ZwSoft.ZwCAD.Geometry.Point3d.Origin.Move(offset, offset);
                var ptBR = ZwSoft.ZwCAD.Geometry.Point3d.Origin.Move(offset, -offset);
                var ptTL = ZwSoft.ZwCAD.Geometry.Point3d.Origin.Move(-offset, offset);
                var ptBL = ZwSoft.ZwCAD.Geometry.Point3d.Origin.Move(-offset, -offset);
                var pts = new List<ZwSoft.ZwCAD.Geometry.Point3d>() { ptTR, ptBR, ptTL, ptBL };
                //选择最优点
                var maxPoint = ptTR;
                // When other callouts already exist, the candidate farthest from the nearest
                // existing leader direction (taken relative to pos) is chosen. This turns leaders
                // away from their neighbours. Otherwise top-right is used.
                if (Markups.Any(x=>x.ScaleEntity.MarkupHow== MarkupHow.Leader))
                {
                    var closedPt = pos.Near(Markups.Where(x => x.ScaleEntity.MarkupHow == MarkupHow.Leader).Select(x => x.ScaleEntity.Direction));
                    maxPoint = closedPt.Move(-pos.GetAsVector()).Far(pts);
                    ("   near /p0=" + closedPt.ToXY(maxPoint) + " at " + pos.ToXY() + " Markups=" + Markups.Count).Princ();
                }
                
                ext = ext.GetOffset(0.15 * scale);
                var boder = ext.ToRoundedPolyline(90);
                boder.ConstantWidth = Math.Max(0.05 * scale, 0.001);
                boder.Color = Color;
                textEnts.Add(boder);
                // The leader runs from the origin to the chosen candidate times scale. With scale
                // 10 and top-right, it ends at (15,15).
                var leader = Curves.FromVertexs(new Point3d(), new Point3d(maxPoint.X * scale, maxPoint.Y * scale, 0));
                leader.ConstantWidth = Math.Max(0.05 * scale, 0.001);
                leader.Color = Color;
                // A leader pointing right attaches to the border's middle-left, and one pointing
                // left attaches to its middle-right, so the box sits beyond the leader end.
                var leaderMove = leader.EndPoint.X > leader.StartPoint.X ? boder.MiddleLeft() : boder.MiddleRight();
                var displacement = Matrix3d.Displacement(leaderMove.GetVectorTo(leader.EndPoint));//以Leader端点为插入点比较方便将文本移动到点
                foreach ( var ent in textEnts)
                    ent.TransformBy(displacement);
                textEnts.Add(leader);

                // Everything was built around the origin, so one displacement by pos places the
                // whole callout.
                var displacementmv = Matrix3d.Displacement(pos.GetAsVector());
                foreach ( var ent in textEnts)
                    ent.TransformBy(displacementmv);


                // A circle with radius half the scale marks pos itself.
                var ent2 = new Circle(pos, Vector3d.ZAxis,0.5 * scale);
                ent2.Color = Color;
                textEnts.Add(ent2);
                ext = textEnts.GetExtents();
                ScaleEntity = new EntsTransform()
                {
                    Position = pos,
                    Scaled = scale,
                    Entities = textEnts,
                    Centroid = ext.Center(),
                    Direction = maxPoint.Move(pos),
                    MarkupHow = MarkupHow.Leader
                };
                this.ScaleEntities.Add(ScaleEntity);
            }
        }

        /// <summary>
        /// Scales the caller's entities in place about pos. The given objects are modified and
        /// later disposed by ClearMarkers.
        /// </summary>
        public MarkupItem(List<Entity> ents, Point3d pos, double vscale = 0.01, double min = -1, double max = -1)
        {
            this.ViewScale = vscale;
            this.MaxScale = max;
            this.MinScale = min;
            var scale = GetScale(vscale);
            foreach (var ent in ents)
            {
                ent.TransformBy(Matrix3d.Scaling(scale, pos));
            }
            ScaleEntity = new EntsTransform() { Position = pos, Scaled = scale, Entities = ents,
                MarkupHow = MarkupHow.Highlight
            };
            ScaleEntities.Add(ScaleEntity);
        }

        /// <summary>
        /// One circle of radius scale is placed at each point. Each circle is its own transform, so
        /// each rescales about its own center.
        /// </summary>
        public MarkupItem(List<Point3d> Coordinates, double vscale = 0.01, double min = -1, double max = -1)
        {
            this.ViewScale = vscale;
            this.MaxScale = max;
            this.MinScale = min;
            var scale = GetScale(vscale);
            foreach (var p in Coordinates)
            {
                var circle = new Circle(p, Vector3d.ZAxis, scale);
                circle.Color = Color;
                ScaleEntities.Add(new EntsTransform()
                {
                    Position = circle.Center,
                    Entities = new List<Entity>() { circle },
                    Scaled = scale,
                    Centroid = circle.Center,
                    MarkupHow = MarkupHow.Center
                });
            }
        }

        public bool HasEntity { get => m_mrkers.Any() || ScaleEntities.Any(); }

        /// <summary>
        /// Multiplies VIEWSIZE by the fraction and clamps the product to whichever limits are above
        /// 1e-5. For example, VIEWSIZE 500 and 0.01 give 5, and MinScale 8 lifts that to 8.
        /// </summary>
        private double GetScale(double vsscale)
        {
            var zv = Sysvar.VIEWSIZE * vsscale;
            if (MinScale > 1e-5 && zv < MinScale)
                zv = MinScale;
            if (MaxScale > 1e-5 && zv > MaxScale)
                zv = MaxScale;
            return zv;
        }

        /// <summary>
        /// Each call subscribes the two handlers again, and Clear removes one subscription of each.
        /// Both marker groups are drawn with the same mode and viewport collection.
        /// </summary>
        public void Draw()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            doc.CommandWillStart += doc_CommandWillStart;
            doc.ViewChanged += Doc_ViewChanged;
            foreach (var item in m_mrkers)
            {
                if (item != null)
                {
                    TransientManager.CurrentTransientManager.AddTransient(item, this.TransientDrawingMode, 128, intColl);
                }
            }
            foreach (var item in ScaleEntities)
            {
                foreach (var ent in item.Entities)
                {

                    if (ent != null)
                    {
                        TransientManager.CurrentTransientManager.AddTransient(ent, this.TransientDrawingMode, 128, intColl);
                    }
                }
            }
        }

        /// <summary>
        /// Only ScaleEntities are resized. UpdateTransient then redraws each entity with its new
        /// geometry.
        /// </summary>
        private void Doc_ViewChanged(object sender, EventArgs e)
        {
            double scale = GetScale(ViewScale);
            foreach (var item in ScaleEntities)
            {
                item.Scale(scale);
                foreach (var ent in item.Entities)
                {
                    TransientManager.CurrentTransientManager.UpdateTransient(ent, intColl);
                }
            }
        }

        /// <summary>
        /// Specify compares command names without regard to case.
        /// </summary>
        private void doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            // Because && binds tighter than ||, these are three separate alternatives. AnyCommand
            // clears at the start of whichever command runs next.
            if (ClearWhenMode == ClearWhen.Specify && ClearCommands.Any(x => x.ToUpper() == e.GlobalCommandName.ToUpper()) ||
                ClearWhenMode == ClearWhen.Regen && e.GlobalCommandName.Any("REGEN") ||
                ClearWhenMode == ClearWhen.AnyCommand)
            {
                Clear();
            }
        }

        /// <summary>
        /// The handlers are removed from the document that is active now, which must be the one
        /// Draw hooked for the removal to take effect.
        /// </summary>
        public void Clear()
        {
            this.ClearMarkers();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.CommandWillStart -= doc_CommandWillStart;
            doc.ViewChanged -= Doc_ViewChanged;
        }

        /// <summary>
        /// Each entity is erased from the TransientManager before it is disposed. Emptying both
        /// lists afterwards makes HasEntity false and turns a repeated Clear into a no-op for
        /// entities.
        /// </summary>
        private void ClearMarkers()
        {
            foreach (var item in m_mrkers)
            {
                if (item != null)
                {
                    TransientManager.CurrentTransientManager.EraseTransient(item, this.intColl);
                    item.Dispose();
                }
            }
            foreach (var item in this.ScaleEntities)
            {
                foreach (var ent in item.Entities)
                {
                    if (ent != null)
                    {
                        TransientManager.CurrentTransientManager.EraseTransient(ent, this.intColl);
                        ent.Dispose();
                    }
                }
            }
            this.ScaleEntities.Clear();
            this.m_mrkers.Clear();
        }

        /// <summary>
        /// After each item is cleared, the list is replaced with a new empty one rather than
        /// emptied in place.
        /// </summary>
        public static void ClearMarkup()
        {
            foreach (var item in Markups)
            {
                item.Clear();
            }
            Markups = new List<MarkupItem>();
        }

    }
}
