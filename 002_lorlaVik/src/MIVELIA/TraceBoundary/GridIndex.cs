using System;
using System.Collections.Generic;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Loose uniform grid for box-overlap queries. Each cell holds item indices whose
    /// boxes overlap it. Queries return a superset; callers must refine. If an item
    /// covers too many cells at the finest scale, it is placed in a coarser level scale.
    /// </summary>
    public sealed class GridIndex
    {
        private sealed class Level
        {
            public double Cell;
            public readonly Dictionary<long, List<int>> Cells = new Dictionary<long, List<int>>();
            public readonly List<int> Items = new List<int>();
        }

        /// <summary>
        /// An item spanning more than this many cells moves up one level.
        /// </summary>
        private const int MaxCellsPerItem = 64;
        /// <summary>
        /// Each level's cell is this many times the cell of the level below.
        /// </summary>
        private const int LevelStep = 8;
        /// <summary>
        /// Keeps every cell index within int range, so the Key packing and its (int) decoding
        /// round-trip.
        /// </summary>
        private const double IndexLimit = 2e9;

        private readonly double cell;
        private readonly double ox, oy;
        private readonly List<Level> levels = new List<Level>();
        private readonly List<Box> boxes = new List<Box>();
        private int[] marks = new int[0];
        private int stamp = 0;

        public double CellSize => cell;
        public int Count => boxes.Count;
        public Box Extent { get; private set; } = Box.Empty;
        public GridIndex(double cellSize, double originX, double originY)
        {
            // Zero, negative, infinite or NaN sizes fall back to 1.
            cell = cellSize > 0 && !double.IsInfinity(cellSize) ? cellSize : 1.0;
            ox = originX;
            oy = originY;
            levels.Add(new Level { Cell = cell });
        }
        /// <summary>
        /// Cell size such that most items span about one cell.
        /// </summary>
        public static double SuggestCellSize(IList<Box> items, Box extent)
        {
            if (items.Count == 0 || extent.IsEmpty)
                return 1.0;

            // Sampling every stride-th item means fewer than 4000 boxes are read.
            int stride = Math.Max(1, items.Count / 2000);
            List<double> sizes = new List<double>(Math.Min(items.Count, 2001));
            List<double> cx = new List<double>(sizes.Capacity), cy = new List<double>(sizes.Capacity);
            for (int i = 0; i < items.Count; i += stride)
            {
                Box b = items[i];
                sizes.Add(Math.Max(b.Width, b.Height));
                cx.Add(0.5 * (b.MinX + b.MaxX));
                cy.Add(0.5 * (b.MinY + b.MaxY));
            }

            sizes.Sort();
            cx.Sort();
            cy.Sort();
            int n = sizes.Count;
            // With ten or more samples the largest tenth is dropped, so a few huge items do not
            // inflate the average.
            int m = n < 10 ? n : n - n / 10;
            double sum = 0.0;
            for (int i = 0; i < m; i++)
                sum += sizes[i];
            double avg = sum / m;
            // Centers at the 1st and 99th percentile trim outliers; adding avg covers the item
            // extents.
            int lo = (int)Math.Floor(0.01 * (n - 1));
            int hi = (int)Math.Ceiling(0.99 * (n - 1));
            double spreadX = cx[hi] - cx[lo] + avg;
            double spreadY = cy[hi] - cy[lo] + avg;
            // This cell size splits the spread into about 4n+1 cells. Example: 100 unit items over
            // a 100 by 100 area give avg 1, a spread of about 100, and uniform about 5.
            double uniform = Math.Sqrt((Math.Max(spreadX, 1e-9) * Math.Max(spreadY, 1e-9)) / (4.0 * items.Count + 1.0));
            // At least 2*avg, so a typical item spans at most two cells per axis; the extent floor
            // keeps the cell from vanishing.
            return Math.Max(Math.Max(2.0 * avg, uniform), extent.Size * 1e-9 + 1e-12);
        }
        /// <summary>
        /// Cell index of coordinate v: floor((v - o) / c), clamped to a safe finite range.
        /// </summary>
        private static double Idx(double v, double o, double c)
        {
            double r = Math.Floor((Math.Max(-double.MaxValue, Math.Min(double.MaxValue, v)) - o) / c);
            // Clamping also maps infinite coordinates into range.
            return r < -IndexLimit ? -IndexLimit : r > IndexLimit ? IndexLimit : r;
        }
        /// <summary>
        /// ix goes in the high 32 bits and iy in the low 32 as unsigned; readers undo this with
        /// &gt;&gt; 32 and an (int) cast. Example: ix = -1, iy = -1 packs to -1 and unpacks to -1,
        /// -1.
        /// </summary>
        private static long Key(long ix, long iy) => (ix << 32) ^ (iy & 0xffffffffL);
        private Level LevelAt(int k)
        {
            // Levels are created on demand.
            while (levels.Count <= k)
                levels.Add(new Level { Cell = levels[levels.Count - 1].Cell * LevelStep });
            return levels[k];
        }
        /// <summary>
        /// Register item with bounding box b, return its index (0-based).
        /// </summary>
        /// <param name="b">Axis aligned bounding box</param>
        /// <returns>Index number given to added box, to be used to refer to it later.</returns>
        public int Add(Box b)
        {
            int id = boxes.Count;
            boxes.Add(b);
            Box e = Extent;
            e.Add(b);
            Extent = e;
            int k = 0;
            while (true)
            {
                Level lv = LevelAt(k);
                double x0 = Idx(b.MinX, ox, lv.Cell);
                double x1 = Idx(b.MaxX, ox, lv.Cell);
                double y0 = Idx(b.MinY, oy, lv.Cell);
                double y1 = Idx(b.MaxY, oy, lv.Cell);
                // Cells are counted in double so wide boxes cannot overflow. Example: a 0..20 box
                // with cell 1 spans 441 cells, so it moves to level 1 (cell 8) and spans 9. The
                // climb stops at the level whose next cell would overflow. Each item lives on
                // exactly one level.
                if ((x1 - x0 + 1) * (y1 - y0 + 1) <= MaxCellsPerItem || double.IsInfinity(lv.Cell * LevelStep))
                {
                    lv.Items.Add(id);
                    for (long ix = (long)x0; ix <= x1; ix++)
                        for (long iy = (long)y0; iy <= y1; iy++)
                        {
                            long key = Key(ix, iy);
                            List<int> cl;
                            if (!lv.Cells.TryGetValue(key, out cl))
                                lv.Cells[key] = cl = new List<int>(4);
                            cl.Add(id);
                        }
                    break;
                }
                k++;
            }

            return id;
        }
        /// <summary>
        /// Ids whose boxes overlap q (superset; callers refine with an exact test).
        /// </summary>
        /// <param name="q">Axis aligned bounding box to query items in the index with.</param>
        /// <returns>List of item indices in the index boxes that overlapped q</returns>
        /// <remarks>Superset means, caller must then check each item to localize and refine hits.</remarks>
        public List<int> Query(Box q)
        {
            List<int> res = new List<int>();
            // marks and stamp are shared, so a query must finish before another begins; each id is
            // considered once per query.
            NextStamp();
            foreach (Level lv in levels)
                QueryLevel(lv, q, res);
            return res;
        }
        /// <summary>
        /// Start a new query, grow the dedup mark array with capacity to all indexed boxes. No items seen yet.
        /// </summary>
        private void NextStamp()
        {
            if (marks.Length < boxes.Count)
                marks = new int[boxes.Count * 2];
            stamp++;
            // On wrap-around, marks are cleared so old stamps cannot match a reused value.
            if (stamp == int.MaxValue)
            {
                Array.Clear(marks, 0, marks.Length);
                stamp = 1;
            }
        }
        private void QueryLevel(Level lv, Box q, List<int> res)
        {
            if (lv.Cells.Count == 0)
                return;
            double x0 = Idx(q.MinX, ox, lv.Cell);
            double x1 = Idx(q.MaxX, ox, lv.Cell);
            double y0 = Idx(q.MinY, oy, lv.Cell);
            double y1 = Idx(q.MaxY, oy, lv.Cell);
            // When the query covers more cells than the level holds, scanning the occupied cells
            // costs less; this also bounds work for huge or clamped queries.
            if ((x1 - x0 + 1) * (y1 - y0 + 1) > lv.Cells.Count)
            {
                foreach (KeyValuePair<long, List<int>> kv in lv.Cells)
                {
                    long cx = kv.Key >> 32;
                    // The (int) cast restores the sign of iy from the low 32 bits.
                    long cy = (int)(kv.Key & 0xffffffffL);
                    if (cx >= x0 && cx <= x1 && cy >= y0 && cy <= y1)
                        Take(kv.Value, q, res);
                }
                return;
            }
            for (long ix = (long)x0; ix <= x1; ix++)
                for (long iy = (long)y0; iy <= y1; iy++)
                {
                    List<int> l;
                    if (lv.Cells.TryGetValue(Key(ix, iy), out l))
                        Take(l, q, res);
                }
        }
        /// <summary>
        /// If an item is not already seen, and its box overlap q, then add it to the output.
        /// </summary>
        private void Take(List<int> l, Box q, List<int> res)
        {
            foreach (int id in l)
            {
                if (marks[id] == stamp)
                    continue;
                marks[id] = stamp;
                // Results are exact box overlaps; only the underlying geometry still needs
                // refining.
                if (boxes[id].Intersects(q))
                    res.Add(id);
            }
        }
        public Box BoxOf(int id)
        {
            return boxes[id];
        }
        /// <summary>
        /// Call action once for every pair of items whose boxes overlap, handling each candidate pair
        /// once, in the cell containing the lower corner of their overlap.
        /// </summary>
        /// <param name="action">Method to call once a pair is determined to be overlapping. Sends in pair indices in parameters.</param>
        public void ForEachPair(Action<int, int> action)
        {
            // Both boxes contain the lower-left corner of their overlap, so both sit in that cell;
            // reporting there alone gives each same-level pair once.
            foreach (Level lv in levels)
                foreach (KeyValuePair<long, List<int>> kv in lv.Cells)
                {
                    long cx = kv.Key >> 32;
                    long cy = (int)(kv.Key & 0xffffffffL);
                    List<int> l = kv.Value;
                    for (int i = 0; i < l.Count; i++)
                    {
                        Box bi = boxes[l[i]];
                        for (int j = i + 1; j < l.Count; j++)
                        {
                            Box bj = boxes[l[j]];
                            if (!bi.Intersects(bj))
                                continue;
                            // reference point: lower-left corner of the overlap; only the
                            // cell holding it reports the pair
                            long rx = (long)Idx(Math.Max(bi.MinX, bj.MinX), ox, lv.Cell);
                            long ry = (long)Idx(Math.Max(bi.MinY, bj.MinY), oy, lv.Cell);
                            if (rx != cx || ry != cy)
                                continue;
                            // Pairs are always passed with the smaller id first.
                            int a = l[i], b = l[j];
                            if (a < b)
                                action(a, b);
                            else
                                action(b, a);
                        }
                    }
                }
            // pairs between an item on a coarser level and items on the finer levels below it
            List<int> tmp = new List<int>();
            // Each cross-level pair is found once, from the item on the coarser level; same-level
            // pairs never reach here.
            for (int v = 1; v < levels.Count; v++)
                foreach (int id in levels[v].Items)
                {
                    tmp.Clear();
                    // A fresh stamp for each coarse item keeps finer items found for the previous
                    // one from being skipped.
                    NextStamp();
                    for (int w = 0; w < v; w++)
                        QueryLevel(levels[w], boxes[id], tmp);
                    foreach (int o in tmp)
                    {
                        if (id < o)
                            action(id, o);
                        else action(o, id);
                    }
                }
        }
    }
}
