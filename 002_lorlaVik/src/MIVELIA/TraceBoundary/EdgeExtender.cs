using System;
using System.Collections.Generic;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Extends dangling ends straight ahead until they meet another segment, like the CAD's
    /// EXTEND, so that lines drawn short of a boundary still close an area.
    /// </summary>
    public static class EdgeExtender
    {
        /// <summary>
        /// New list in which every end with no other segment within gap is carried along its
        /// tangent to the first segment it hits, when that lies within maxExtension. Lines move
        /// their end; arcs get a straight piece appended. The input list is left as it is.
        /// </summary>
        public static List<Seg> Extend(List<Seg> segs, double maxExtension, double tol, double gap,
                                       out int extendedEnds)
        {
            var boxes = new List<Box>(segs.Count);
            Box ext = Box.Empty;
            foreach (var s in segs)
            {
                Box b = s.Bounds();
                boxes.Add(b);
                ext.Add(b);
            }
            var index = new GridIndex(GridIndex.SuggestCellSize(boxes, ext), ext.MinX, ext.MinY);
            foreach (var b in boxes) index.Add(b);

            // Dangling ends: nothing else within gap, which the graph would bridge by itself.
            var ends = new List<OpenEnd>();
            for (int i = 0; i < segs.Count; i++)
            {
                // Zero-length lines have no direction to extend along.
                if (segs[i].Length <= tol) continue;
                foreach (bool atB in new[] { false, true })
                {
                    Vec2 p = atB ? segs[i].B : segs[i].A;
                    var oe = new OpenEnd { Seg = i, AtB = atB, P = p, Nearest = double.MaxValue };
                    foreach (int j in index.Query(new Box(p.X - gap, p.Y - gap, p.X + gap, p.Y + gap)))
                        if (j != i) oe.Nearest = Math.Min(oe.Nearest, segs[j].DistanceTo(p, out _));
                    if (oe.Nearest > gap) ends.Add(oe);
                }
            }

            var result = new List<Seg>(segs);
            extendedEnds = 0;
            for (int n = 0; n < ends.Count; n++)
            {
                OpenEnd oe = ends[n];
                Seg s = segs[oe.Seg];
                // Outward direction: along travel at B, against it at A.
                Vec2 dir = oe.AtB ? s.TangentAt(1) : -s.TangentAt(0);
                Box reach = Box.Empty;
                reach.Add(oe.P);
                reach.Add(oe.P + dir * maxExtension);
                double best = double.MaxValue;
                foreach (int j in index.Query(reach))
                {
                    // dir is a unit vector, so k is the distance to the hit.
                    if (j == oe.Seg || !Intersector.Ray(oe.P, dir, segs[j], out double k, out _)) continue;
                    if (k <= maxExtension && k < best) best = k;
                }
                if (best == double.MaxValue) continue;
                oe.Extension = best;
                ends[n] = oe;
                Vec2 to = oe.P + dir * oe.Extension;
                if (s.IsArc)
                    result.Add(new Seg(oe.P, to, 0.0, s.Source));
                else
                {
                    // Both ends of one line may move, so the line is read back from the result.
                    Seg m = result[oe.Seg];
                    if (oe.AtB) m.B = to; else m.A = to;
                    result[oe.Seg] = m;
                }
                extendedEnds++;
            }
            return result;
        }
    }
}
