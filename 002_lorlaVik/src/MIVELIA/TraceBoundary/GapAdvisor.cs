using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Open ends of a drawing and the gap tolerance that would close them.
    /// </summary>
    public sealed class GapReport
    {
        /// <summary>Chain ends that no other segment meets.</summary>
        public readonly List<GapEnd> Ends = new List<GapEnd>();

        /// <summary>Gap that closes the ends within reach; 0 when none is.</summary>
        public double Suggested;

        /// <summary>Number of ends no farther than Suggested from another segment.</summary>
        public int ClosedBySuggested;

        /// <summary>Median segment length, drawing units.</summary>
        public double MedianLength;
        public long Ms;

        public override string ToString() => TraceText.English
            ? $"{Ends.Count} open end(s)" + (Suggested > 0 ? $", suggested gap {Suggested:G3} closes {ClosedBySuggested}" : "")
            : $"{Ends.Count} đầu mút hở" + (Suggested > 0 ? $", gợi ý khe hở {Suggested:G3} nối được {ClosedBySuggested}" : "");
    }

    /// <summary>
    /// Finds open ends and suggests a gap tolerance. The segments are only read.
    /// </summary>
    public static class GapAdvisor
    {
        /// <summary>
        /// Ends farther from everything than this share of the median segment length are taken
        /// as drawn open on purpose and left out of the suggestion.
        /// </summary>
        private const double Reach = 0.25;
        /// <summary>
        /// Head room over the widest closable gap, so round-off in the engine's local coordinates
        /// still closes it.
        /// </summary>
        private const double Headroom = 1.05;

        public static GapReport Analyze(List<Seg> segs)
        {
            var sw = Stopwatch.StartNew();
            var r = new GapReport();
            var boxes = new List<Box>(segs.Count);
            Box ext = Box.Empty;
            foreach (var s in segs)
            {
                Box b = s.Bounds();
                boxes.Add(b);
                ext.Add(b);
            }
            // Same scale rule as the engine's tolerance.
            double tol = Math.Max(1e-9 * Math.Max(ext.IsEmpty ? 1 : ext.Size, 1), 1e-10);
            var index = new GridIndex(GridIndex.SuggestCellSize(boxes, ext), ext.MinX, ext.MinY);
            foreach (var b in boxes) index.Add(b);

            for (int i = 0; i < segs.Count; i++)
                foreach (var p in new[] { segs[i].A, segs[i].B })
                {
                    // An end that touches any other segment, at its end or inside it, is met.
                    if (index.Query(new Box(p.X - tol, p.Y - tol, p.X + tol, p.Y + tol))
                            .Any(j => j != i && segs[j].DistanceTo(p, out _) <= tol))
                        continue;
                    var ge = new GapEnd { Point = p, Nearest = p, Distance = double.MaxValue, Source = segs[i].Source };
                    // The window doubles until the best hit lies within it or it covers the
                    // whole drawing.
                    for (double w = index.CellSize; ; w *= 2)
                    {
                        var q = new Box(p.X - w, p.Y - w, p.X + w, p.Y + w);
                        foreach (int j in index.Query(q))
                        {
                            if (j == i) continue;
                            double d = segs[j].DistanceTo(p, out double t);
                            Vec2 at = segs[j].PointAt(t);
                            // A point on the end's own segment is the chain neighbour at its other
                            // end, not something the end could be joined to.
                            if (d >= ge.Distance || segs[i].DistanceTo(at, out _) <= tol) continue;
                            ge.Distance = d;
                            ge.Nearest = at;
                        }
                        if (ge.Distance <= w || q.ContainsStrict(ext, 0)) break;
                    }
                    r.Ends.Add(ge);
                }

            var len = segs.Select(s => s.Length).OrderBy(l => l).ToList();
            int n = len.Count;
            r.MedianLength = n == 0 ? 0 : n % 2 == 1 ? len[n / 2] : 0.5 * (len[n / 2 - 1] + len[n / 2]);
            // The widest gap within reach closes every nearer end too, e.g. ends 0.2 and 1 away
            // with median 10 give 1.05, closing both.
            double widest = r.Ends.Where(e => e.Distance <= Reach * r.MedianLength)
                .Select(e => e.Distance).DefaultIfEmpty(0).Max();
            r.Suggested = widest * Headroom;
            r.ClosedBySuggested = r.Suggested > 0 ? r.Ends.Count(e => e.Distance <= r.Suggested) : 0;
            r.Ms = sw.ElapsedMilliseconds;
            return r;
        }
    }
}
