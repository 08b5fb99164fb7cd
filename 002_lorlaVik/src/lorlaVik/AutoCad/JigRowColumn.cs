/*
 * Previews a set of entities copied in a grid while the user drags an insertion point. The
 * constructor computes one location per copy up front. Sampler stores each acquired cursor point
 * in dragPoint. WorldDraw then redraws the whole entity set once per precomputed location, shifted
 * by the cursor position plus that location.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;


namespace lorlaVik.AutoCad
{
    internal class JigRowColumn : DrawJig
    {
        public Point3d dragPoint;
        JigPromptPointOptions moptions;
        public DBObjectCollection IncreaseEnts;
        int row, col;
        double distance_row, distance_col, blocky;
        List<Point3d> PTS = new List<Point3d>();



        public JigRowColumn(DBObjectCollection in_IncreaseEnts, Point3d bspt, JigPromptPointOptions options, int Count, int _row, int _col, double _distance_row, double _distance_col, double _blocky)
        {
            moptions = options;

            IncreaseEnts = in_IncreaseEnts;
            row = _row;
            col = _col;
            distance_col = _distance_col;
            distance_row = _distance_row;
            blocky = _blocky;
            for (int i = 0; i < Count; i++)
            {
                // Locations for indices 0 to Count-1 are computed once here, so WorldDraw does no
                // layout work per redraw; with a Count of zero the list stays empty and nothing is
                // drawn.
                PTS.Add(Arranges.CalculateLocation(bspt, i, row, col, distance_col, distance_row, blocky));
            }
        }
        protected override Boolean WorldDraw(ZwSoft.ZwCAD.GraphicsInterface.WorldDraw draw)
        {
            var geom = draw.Geometry;
            if (geom != null)
            {
                for (int i = 0; i < PTS.Count; i++)
                {
                    // The displacement is the cursor vector plus the stored location vector, so
                    // every copy follows the cursor; each push is paired with the pop below so one
                    // copy's transform is not stacked onto the next.
                    geom.PushModelTransform(Matrix3d.Displacement(dragPoint.GetAsVector() + PTS[i].GetAsVector()));
                    geom.Draw(IncreaseEnts);

                    geom.PopModelTransform();
                }
            }
            return true;


        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {


            PromptPointResult pr = prompts.AcquirePoint(moptions);

            // Any result other than OK, such as Escape or a keyword, ends sampling with Cancel.
            if (pr.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            dragPoint = pr.Value;

            return SamplerStatus.OK;
        }
    }
}
