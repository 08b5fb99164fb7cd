using System;
using System.Collections.Generic;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Clip boundary (a block's xclip) as a closed polygon in world coordinates. Keeps the
    /// parts of segments inside it, or outside it when inverted.
    /// </summary>
    public sealed class ClipRegion
    {
        private readonly List<Vec2> poly;
        private readonly bool inverted;
        private readonly double tol;

        /// <summary>At least three corners enclosing a non-zero area.</summary>
        public bool IsValid { get; }

        /// <param name="polygon">Corners in order; the closing edge back to the first is implied.</param>
        /// <param name="inverted">True keeps what lies outside the polygon.</param>
        public ClipRegion(List<Vec2> polygon, bool inverted)
        {
            poly = polygon;
            this.inverted = inverted;
            Box b = Box.Empty;
            double area2 = 0;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                b.Add(poly[i]);
                area2 += poly[j].Cross(poly[i]);
            }
            // Same scale rule as the engine's tolerance.
            tol = Math.Max(1e-9 * Math.Max(b.IsEmpty ? 1 : b.Size, 1), 1e-10);
            IsValid = poly.Count >= 3 && Math.Abs(area2) > tol * tol;
        }

        /// <summary>
        /// Adds to output the parts of s on the kept side. s is cut where it crosses the polygon;
        /// arcs are cut with Seg.Sub so each part keeps its own bulge.
        /// </summary>
        public void Clip(Seg s, List<Seg> output)
        {
            var ts = new List<double> { 0, 1 };
            var hits = new List<(double, double)>();
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                hits.Clear();
                Intersector.Intersect(s, new Seg(poly[j], poly[i]), tol, hits);
                foreach (var h in hits) ts.Add(h.Item1);
            }
            ts.Sort();
            // Spans shorter than tol (a crossing found on two edges at a corner) are skipped;
            // neighbouring kept spans join into one part.
            double eps = tol / Math.Max(s.Length, tol);
            double from = -1;
            for (int k = 1; k < ts.Count; k++)
            {
                double t0 = ts[k - 1], t1 = ts[k];
                if (t1 - t0 <= eps) continue;
                bool keep = PlanarGraph.Contains(poly, s.PointAt(0.5 * (t0 + t1))) != inverted;
                if (keep && from < 0) from = t0;
                else if (!keep && from >= 0)
                {
                    output.Add(s.Sub(from, t0));
                    from = -1;
                }
            }
            // A segment kept whole is passed on as it is.
            if (from == 0) output.Add(s);
            else if (from > 0) output.Add(s.Sub(from, 1));
        }
    }
}
