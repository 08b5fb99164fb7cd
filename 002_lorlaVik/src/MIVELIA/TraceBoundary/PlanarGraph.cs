/*
 * Turns a list of line and arc segments into a planar graph of pieces and vertices, then answers
 * face, area, polygon, ray and component queries on it. Build runs a fixed sequence: grid-based
 * intersection search (parallel for large inputs), cutting each segment at its split parameters,
 * welding nearby endpoints into shared vertices, repeated resplitting and vertex joining, optional
 * bridging of open ends, removal of collapsed and duplicate pieces, pruning of dangling chains,
 * and finally linking half-edges around each vertex by leaving angle. The stages share the
 * Vertices list and the weld state (merge, cell, vid), which must be set before WeldVertex is
 * called. After Build, Pieces, From, To, Alive, next and outs no longer change, and every query
 * reads them through half-edge numbers 2i and 2i+1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MIVELIA.TraceBoundary
{
    public sealed class PlanarGraph
    {
        /// <summary>
        /// Centre and radius of an arc-shaped input segment; for straight segments the entry stays
        /// at its default, with Arc false, and CanMeet then skips the circle tests.
        /// </summary>
        private struct Circ { public Vec2 C; public double R; public bool Arc; }

        /// <summary>
        /// One flag per piece, set false by PruneDangles; Link, Cycle, RayHits and AllCycles all
        /// skip half-edges of pieces that are not alive.
        /// </summary>
        public bool[] Alive;
        /// <summary>
        /// Set in Link: every live half-edge gets a successor, while half-edges of dead pieces keep
        /// -1, which makes Cycle return null.
        /// </summary>
        private int[] next;         // next half-edge along the same face
        /// <summary>
        /// Per piece, the union-find root vertex of its connected part, or -1 for a pruned piece;
        /// two pieces are connected exactly when their values are equal.
        /// </summary>
        private int[] comp;
        public readonly double Tol;
        /// <summary>
        /// Valid only after Build has run Link; returns -1 for a pruned piece.
        /// </summary>
        public int ComponentOf(int piece) { return comp[piece]; }
        /// <summary>
        /// Counts the half-edges of dead pieces too, so it matches the length of next.
        /// </summary>
        public int HalfEdgeCount { get { return Pieces.Count * 2; } }
        /// <summary>
        /// Piece i runs from Vertices[From[i]] to Vertices[To[i]]; the four lists share indices,
        /// and each stored piece is rebuilt on exact vertex positions.
        /// </summary>
        public readonly List<Seg> Pieces = new List<Seg>();      // undirected pieces
        public readonly List<int> From = new List<int>();        // their endpoint vertices
        public readonly List<int> To = new List<int>();
        public readonly List<Vec2> Vertices = new List<Vec2>();

        private long tSnapMs;                                     // thời gian bẻ lặp
        /// <summary>
        /// Null for a vertex with no live piece; Link sorts each list counterclockwise by the angle
        /// of the leaving tangent.
        /// </summary>
        private List<int>[] outs;   // half-edges sorted by leaving angle, per vertex
        /// <summary>
        /// Built lazily on the first rightward horizontal ray in RayHits; it holds boxes of all
        /// pieces, including dead ones, which are filtered out by Alive afterwards.
        /// </summary>
        private GridIndex pieceGrid;   // piece index for ray queries, built once
        private Box pieceExtent;
        public string BuildInfo = "";

        /// <summary>
        /// The gap is raised to at least tol; a negative mergeRadius means endpoints are welded
        /// within the gap itself.
        /// </summary>
        public PlanarGraph(IList<Seg> segs, double tol, double gap, double mergeRadius = -1)
        {
            Tol = tol;
            Build(segs, tol, Math.Max(gap, tol), mergeRadius);
        }

        // From this many pieces (or candidate pairs) on, the intersection search runs in parallel.
        public static int ParallelThreshold = 20000;
        /// <summary>
        /// Upper bound on the rounds in ResplitInterior; the loop ends sooner once a round finds no
        /// cuts and no joins.
        /// </summary>
        public static int MaxResplitRounds = 8;

        // Grid cell keys packed into one long.
        internal static long Key(long x, long y) { return (x << 32) ^ (y & 0xFFFFFFFFL); }

        /// <summary>
        /// Cheap rejection before the exact intersection; two arcs can only meet if their circles
        /// cross or nearly do. E.g. radii 5 and 3 with centres 10 apart and tol 0.1: 10 &gt; 8.1,
        /// so false. Two straight segments always pass, since the grid has already paired them by
        /// overlapping boxes.
        /// </summary>
        private static bool CanMeet(Seg a, Circ ca, Seg b, Circ cb, double tol)
        {
            if (ca.Arc && cb.Arc)
            {
                double d = ca.C.DistanceTo(cb.C);
                return d <= ca.R + cb.R + tol && d >= Math.Abs(ca.R - cb.R) - tol;
            }
            if (ca.Arc) return LineNearCircle(b, ca, tol);
            if (cb.Arc) return LineNearCircle(a, cb, tol);
            return true;
        }

        /// <summary>
        /// A line can reach the circle only if it passes within R+tol of the centre and its farther
        /// endpoint lies at least R-tol out; e.g. R = 5 with endpoints 2 and 3 from the centre
        /// gives 3 &lt; 4.9, so the segment lies wholly inside and false is returned.
        /// </summary>
        private static bool LineNearCircle(Seg l, Circ c, double tol)
        {
            double t;
            if (l.DistanceTo(c.C, out t) > c.R + tol) return false;
            return Math.Max(l.A.DistanceTo(c.C), l.B.DistanceTo(c.C)) >= c.R - tol;
        }

        /// <summary>
        /// Stage order matters: cutting needs every split parameter, welding needs the cut pieces,
        /// dedup needs welded vertex ids, and pruning and linking need the final piece list.
        /// </summary>
        private void Build(IList<Seg> segs, double tol, double gap, double mergeRadius)
        {
            var sw = Stopwatch.StartNew();

            int n = segs.Count;
            var boxes = new List<Box>(n);
            Box extent = Box.Empty;
            foreach (var s in segs)
            {
                // Boxes are inflated by gap so that segments lying within the gap of each other,
                // not only crossing ones, come out of the grid as candidate pairs; the grid entry
                // index equals the segs index.
                Box b = s.Bounds().Inflate(gap);
                boxes.Add(b);
                extent.Add(b);
            }
            var grid = new GridIndex(GridIndex.SuggestCellSize(boxes, extent), extent.MinX, extent.MinY);
            foreach (var b in boxes) grid.Add(b);

            var circ = new Circ[n];
            for (int i = 0; i < n; i++)
                if (segs[i].IsArc)
                {
                    Vec2 c; double r, s, t;
                    segs[i].Arc(out c, out r, out s, out t);
                    circ[i] = new Circ { C = c, R = r, Arc = true };
                }

            // reach of the intersection search; an explicit merge radius widens it
            double near = mergeRadius >= 0 ? Math.Max(mergeRadius, tol) : gap;
            // splits[i] collects parameters along segs[i]; starting with 0 and 1 keeps both ends
            // as cut points.
            var splits = new List<double>[n];
            for (int i = 0; i < n; i++) splits[i] = new List<double> { 0, 1 };

            // Each worker collects its split points into a private shard; the shards are folded
            // into the split lists afterwards, which are sorted before cutting.
            if (n >= ParallelThreshold && Environment.ProcessorCount > 1)
            {
                // All pairs are first gathered into two flat lists, so the work can be split into
                // index ranges.
                var pi = new List<int>(n * 2);
                var pj = new List<int>(n * 2);
                grid.ForEachPair((i, j) => { pi.Add(i); pj.Add(j); });

                var parts = new ConcurrentBag<List<(int Piece, double T)>>();
                // E.g. 8 processors and 100000 pairs give 100000 / 64 = 1562 pairs per range;
                // small inputs still get at least 1024.
                int chunk = Math.Max(1024, pi.Count / (Environment.ProcessorCount * 8));
                // Each worker starts with a reusable hit buffer and its own record list, and only
                // the final step hands the record list to the bag, so no list is written by two
                // threads.
                Parallel.ForEach(Partitioner.Create(0, pi.Count, chunk),
                    () => (new List<(double, double)>(), new List<(int, double)>()),
                    (range, state, local) =>
                    {
                        for (int k = range.Item1; k < range.Item2; k++)
                        {
                            int i = pi[k], j = pj[k];
                            if (!CanMeet(segs[i], circ[i], segs[j], circ[j], tol)) continue;
                            local.Item1.Clear();
                            Intersector.Intersect(segs[i], segs[j], tol, local.Item1, near);
                            foreach (var h in local.Item1)
                            {
                                // A hit gives the parameter on segs[i] first and the one on
                                // segs[j] second, so each piece receives its own parameter.
                                local.Item2.Add((i, h.Item1));
                                local.Item2.Add((j, h.Item2));
                            }
                        }
                        return local;
                    },
                    local => parts.Add(local.Item2));

                // Folding order does not matter, because every split list is sorted before
                // cutting.
                foreach (var part in parts)
                    foreach (var rec in part)
                        splits[rec.Piece].Add(rec.T);
            }
            else
            {
                // The sequential path writes straight into splits and reuses one hit buffer,
                // cleared for each pair.
                var hits = new List<(double, double)>();
                grid.ForEachPair((i, j) =>
                {
                    if (!CanMeet(segs[i], circ[i], segs[j], circ[j], tol)) return;
                    hits.Clear();
                    Intersector.Intersect(segs[i], segs[j], tol, hits, near);
                    foreach (var h in hits)
                    {
                        splits[i].Add(h.Item1);
                        splits[j].Add(h.Item2);
                    }
                });
            }

            // endpoints lying within the gap of another piece's interior split that piece there
            if (gap > tol)
                for (int i = 0; i < n; i++)
                    foreach (var ep in new[] { segs[i].A, segs[i].B })
                    {
                        // Square of half-width gap around the endpoint; only parameters strictly
                        // inside (0, 1) are added, so a piece is never split at its own end.
                        Box w = new Box(ep.X - gap, ep.Y - gap, ep.X + gap, ep.Y + gap);
                        foreach (var j in grid.Query(w))
                        {
                            if (j == i) continue;
                            double t;
                            if (segs[j].DistanceTo(ep, out t) <= gap && t > 0 && t < 1)
                                splits[j].Add(t);
                        }
                    }

            // cut each piece at its sorted parameters
            long tInter = sw.ElapsedMilliseconds;
            // Receives the sub-pieces of every input segment, in input order.
            var raw = new List<Seg>();
            for (int i = 0; i < n; i++)
            {
                Seg s = segs[i];
                double len = s.Length;
                // A segment no longer than tol yields no pieces at all.
                if (len <= tol) continue;
                var ts = splits[i];
                ts.Sort();
                var dedup = new List<double> { 0.0 };
                // tol divided by the length; e.g. length 100 and tol 0.01 give eps 1e-4, and any
                // parameter within eps of the last kept one is discarded.
                double eps = tol / len;
                foreach (double t in ts)
                    if (t - dedup[dedup.Count - 1] > eps) dedup.Add(t);
                // Makes the list end at exactly 1: if the last kept value is within eps of 1 it is
                // moved to 1 instead of leaving a sliver, e.g. [0, 0.99995] with eps 1e-4 becomes
                // [0, 1]; a lone [0] gets 1 appended.
                if (dedup[dedup.Count - 1] < 1)
                {
                    if (dedup.Count > 1 && 1 - dedup[dedup.Count - 1] <= eps) dedup[dedup.Count - 1] = 1;
                    else dedup.Add(1);
                }
                for (int k = 1; k < dedup.Count; k++)
                {
                    var g = s.Sub(dedup[k - 1], dedup[k]);
                    // Each sub-piece keeps the Source of its input segment.
                    g.Source = s.Source;
                    raw.Add(g);
                }
            }

            long tCut = sw.ElapsedMilliseconds;
            bool merging = mergeRadius >= 0;
            // Endpoint merge radius: endpoints within this distance become the same vertex.
            merge = merging ? Math.Max(mergeRadius, tol) : gap;
            // vid and cell must be set before the first WeldVertex call. A cell as wide as merge
            // lets a 3×3 cell search reach every point within merge, and the 1e-12 floor prevents
            // division by zero when merge is 0.
            vid = new Dictionary<long, List<int>>();
            cell = Math.Max(merge, 1e-12);
            var ru = new List<int>(raw.Count);
            var rv = new List<int>(raw.Count);
            for (int k = 0; k < raw.Count; k++)
            {
                // Endpoints are welded in piece order, so the first endpoint seen in a cluster
                // fixes that vertex's position.
                ru.Add(WeldVertex(raw[k].A));
                rv.Add(WeldVertex(raw[k].B));
            }

            long tMerge = sw.ElapsedMilliseconds;
            // WeldVertex is passed in so that new cut points join the same vertex set as the
            // original endpoints.
            ResplitInterior(raw, ru, rv, tol, near, merge, WeldVertex);
            tSnapMs = sw.ElapsedMilliseconds - tMerge;

            // Bridging runs only when an explicit merge radius left the gap wider than the weld
            // distance.
            if (merging && gap > merge) BridgeOpenEnds(raw, ru, rv, gap);

            // drop collapsed and duplicate pieces
            var dup = new DupPieces(Math.Max(merge * 2, 1e-9));
            for (int k = 0; k < raw.Count; k++)
            {
                Seg g = raw[k];
                int u = ru[k], v = rv[k];
                // Pieces whose ends share a vertex are dropped, including those ResplitInterior
                // collapsed by setting rv equal to ru.
                if (u == v) continue;
                // Rebuilt on the welded vertex positions with the original bulge, so piece ends
                // match their vertices exactly.
                var gOriented = new Seg(Vertices[u], Vertices[v], g.Bulge, g.Source);
                // Same unordered vertex pair with midpoints within twice merge counts as a
                // duplicate; two arcs between the same vertices bulging to opposite sides both
                // survive.
                if (!dup.Add(u, v, gOriented.PointAt(0.5))) continue;
                Pieces.Add(gOriented); From.Add(u); To.Add(v);
            }

            long tDedup = sw.ElapsedMilliseconds;
            // Every piece starts alive; pruning must finish before Link, so dead pieces never
            // enter outs.
            Alive = new bool[Pieces.Count];
            for (int i = 0; i < Alive.Length; i++) Alive[i] = true;
            PruneDangles();

            long tPrune = sw.ElapsedMilliseconds;
            Link();

            // Timing summary for each stage; the bridge count and resplit statistics are appended
            // only when nonzero.
            BuildInfo = $"giao điểm {tInter} ms, cắt {tCut - tInter} ms, gộp đỉnh {tDedup - tCut} ms, nét thừa {tPrune - tDedup} ms, nối {sw.ElapsedMilliseconds - tPrune} ms"
                + (BridgedEnds > 0 ? $", nối {BridgedEnds} đầu mút hở" : "")
                + $", bẻ lặp {tSnapMs} ms"
                + (ResplitRounds > 0 ? $" ({ResplitPieces} mảnh, {JoinedVertices} đỉnh gộp, {ResplitRounds} vòng)" : "");
        }

        /// <summary>
        /// Incremented once for each piece cut in a round.
        /// </summary>
        public int ResplitPieces { get; private set; }
        /// <summary>
        /// Counts only rounds that produced cuts or joins.
        /// </summary>
        public int ResplitRounds { get; private set; }
        /// <summary>
        /// Counts union operations that merged two distinct roots.
        /// </summary>
        public int JoinedVertices { get; private set; }

        /// <summary>
        /// Repeatedly splits welded pieces where they touch or cross another piece's interior and
        /// joins vertices where two piece ends meet, for at most MaxResplitRounds rounds. After the
        /// first round only the pieces written by the previous round are tested again.
        /// </summary>
        private void ResplitInterior(List<Seg> raw, List<int> ru, List<int> rv,
            double tol, double near, double merge, Func<Vec2, int> vertexOf)
        {
            // Collapses raw pieces that duplicate an earlier one, before the grid is built.
            var dupRaw = new DupPieces(Math.Max(tol * 2, 1e-9));
            var boxes = new List<Box>(raw.Count);
            Box rb = Box.Empty;
            // Collapsed pieces are kept out of the grid, so grid entry numbers differ from raw
            // indices and need this map; boxes, by contrast, has one entry per raw piece.
            var gp = new List<int>(raw.Count);   // grid index -> raw piece
            var tBoxes = new List<Box>(raw.Count);
            GridIndex rgrid = null;
            // Union-find over vertex ids without path compression; the smaller id always becomes
            // the root.
            var parent = new Dictionary<int, int>();

            // Rebuilds the geometry from the current vertex ids, so it reflects the endpoints
            // after any join.
            Seg geomOf(int k) { return new Seg(Vertices[ru[k]], Vertices[rv[k]], raw[k].Bulge, raw[k].Source); }

            // A collapsed piece gets a point box; any other piece gets its bounds inflated by
            // near.
            Box Bb(int k)
            {
                if (ru[k] == rv[k])
                {
                    var q = Vertices[ru[k]];
                    return new Box(q.X, q.Y, q.X, q.Y);
                }
                return geomOf(k).Bounds().Inflate(near);
            }

            // the end vertex a contact point falls on, or -1 for an interior contact
            int Resplit_EndOf(Seg s, int u, int v, Vec2 p)
            {
                double da = p.DistanceTo(s.A), db = p.DistanceTo(s.B);
                if (da > merge && db > merge) return -1;
                return da <= db ? u : v;
            }

            void Resplit_Pair(int i, int j, List<(double, double)> hits,
                List<(int Piece, double T)> cuts, List<(int, int)> joins)
            {
                // Pieces already collapsed by an earlier step in this round are ignored.
                if (ru[i] == rv[i] || ru[j] == rv[j]) return;   // collapsed piece
                var a = geomOf(i);
                var b = geomOf(j);
                hits.Clear();
                // pieces sharing a vertex only get the touch test, unless one is an arc
                if (!(ru[i] == ru[j] || ru[i] == rv[j] || rv[i] == ru[j] || rv[i] == rv[j])
                    || a.IsArc || b.IsArc)
                    Intersector.Intersect(a, b, tol, hits, near);
                Intersector.Touches(a, b, tol, hits);
                foreach (var hp in hits)
                {
                    int ea = Resplit_EndOf(a, ru[i], rv[i], a.PointAt(hp.Item1));
                    int eb = Resplit_EndOf(b, ru[j], rv[j], b.PointAt(hp.Item2));
                    // A contact away from a piece's ends cuts that piece (a T-junction cuts only
                    // one side); a contact at two different end vertices records a join instead.
                    if (ea < 0) cuts.Add((i, hp.Item1));
                    if (eb < 0) cuts.Add((j, hp.Item2));
                    if (ea >= 0 && eb >= 0 && ea != eb) joins.Add((ea, eb));
                }
            }

            int Root(int x) { int p; while (parent.TryGetValue(x, out p)) x = p; return x; }

            // Appends a new raw piece and registers it in boxes, the grid and gp with matching
            // indices; it may only be called after rgrid exists.
            int Resplit_Edge(Seg geom, int u, int v)
            {
                int k = raw.Count;
                raw.Add(geom);
                ru.Add(u); rv.Add(v);
                Box b = Bb(k);
                boxes.Add(b);
                rgrid.Add(b);
                gp.Add(k);
                return k;
            }

            // A duplicate piece is collapsed by setting rv to ru, which removes it from the grid
            // and from later tests.
            for (int k = 0; k < raw.Count; k++)
            {
                if (ru[k] != rv[k] && !dupRaw.Add(ru[k], rv[k], geomOf(k).PointAt(0.5)))
                    rv[k] = ru[k];
                Box b = Bb(k);
                boxes.Add(b);
                if (ru[k] != rv[k]) { gp.Add(k); tBoxes.Add(b); rb.Add(b); }
            }
            // Nothing to test when every piece is collapsed.
            if (rb.IsEmpty) return;
            rgrid = new GridIndex(GridIndex.SuggestCellSize(tBoxes, rb), rb.MinX, rb.MinY);
            foreach (var b in tBoxes) rgrid.Add(b);

            List<int> todo = null;
            for (int round = 0; round < MaxResplitRounds; round++)
            {
                var cuts = new List<(int Piece, double T)>();
                var joins = new List<(int, int)>();
                // The first round tests every grid pair; later rounds test only pieces written in
                // the previous round against their grid neighbours.
                if (todo == null)
                {
                    var pi = new List<int>();
                    var pj = new List<int>();
                    // Grid entry numbers are translated to raw indices before Resplit_Pair sees
                    // them.
                    rgrid.ForEachPair((a, b) => { pi.Add(gp[a]); pj.Add(gp[b]); });
                    if (pi.Count >= ParallelThreshold && Environment.ProcessorCount > 1)
                    {
                        var parts = new ConcurrentBag<(List<(int, double)> Cuts, List<(int, int)> Joins)>();
                        int chunk = Math.Max(1024, pi.Count / (Environment.ProcessorCount * 8));
                        Parallel.ForEach(Partitioner.Create(0, pi.Count, chunk),
                            () => (new List<(double, double)>(), new List<(int, double)>(), new List<(int, int)>()),
                            (range, state, local) =>
                            {
                                for (int k = range.Item1; k < range.Item2; k++)
                                    Resplit_Pair(pi[k], pj[k], local.Item1, local.Item2, local.Item3);
                                return local;
                            },
                            local => parts.Add((local.Item2, local.Item3)));
                        foreach (var part in parts)
                        {
                            cuts.AddRange(part.Cuts);
                            joins.AddRange(part.Joins);
                        }
                    }
                    else
                    {
                        var hits = new List<(double, double)>();
                        for (int k = 0; k < pi.Count; k++)
                            Resplit_Pair(pi[k], pj[k], hits, cuts, joins);
                    }
                }
                else
                {
                    var hits = new List<(double, double)>();
                    var tset = new HashSet<int>(todo);
                    foreach (int a in todo)
                        foreach (int b in rgrid.Query(boxes[a]))
                        {
                            int x = gp[b];
                            // Skips self-pairs, and tests a pair of two new pieces only from its
                            // smaller index, so each such pair is checked once.
                            if (x == a || (x < a && tset.Contains(x))) continue;
                            Resplit_Pair(a, x, hits, cuts, joins);
                        }
                }
                if (cuts.Count == 0 && joins.Count == 0) break;
                ResplitRounds++;
                var tNext = new List<int>();
                var tJ = new HashSet<int>();   // pieces rewritten by a join this round
                // Joins are applied first: roots are united, then every piece whose end now has a
                // different root is collapsed and replaced by a new piece between the roots, or
                // just dropped if both ends share a root.
                if (joins.Count > 0)
                {
                    foreach (var j in joins)
                    {
                        int rootA = Root(j.Item1), rootB = Root(j.Item2);
                        if (rootA != rootB) { if (rootA < rootB) parent[rootB] = rootA; else parent[rootA] = rootB; JoinedVertices++; }
                    }
                    // Captured before the loop, so the replacement pieces appended inside it are
                    // not rewritten again in this round.
                    int ng = raw.Count;
                    for (int k = 0; k < ng; k++)
                    {
                        if (ru[k] == rv[k]) continue;
                        int u = Root(ru[k]), v = Root(rv[k]);
                        if (u == ru[k] && v == rv[k]) continue;
                        rv[k] = ru[k]; tJ.Add(k);
                        if (u != v) tNext.Add(Resplit_Edge(raw[k], u, v));
                    }
                }
                // Cuts are grouped per piece; pieces rewritten by a join are skipped, because
                // their parameters refer to the old geometry.
                foreach (var g in cuts.GroupBy(c => c.Piece))
                {
                    int k = g.Key;
                    if (tJ.Contains(k) || ru[k] == rv[k]) continue;
                    var s = geomOf(k);
                    var ts = g.Select(c => c.T).OrderBy(t => t).ToList();
                    // Converts tol into parameter units; the Math.Max keeps the step finite for
                    // pieces shorter than tol.
                    double tEps = tol / Math.Max(s.Length, tol);
                    int from = ru[k];
                    int end = rv[k];
                    double tPrev = 0;
                    // The original piece is collapsed and replaced by a chain of parts from its
                    // start to end.
                    rv[k] = ru[k];
                    ResplitPieces++;
                    // Each sorted cut point is welded and mapped to its root, and a part is
                    // emitted only when that vertex differs from the current start. E.g. cuts at
                    // 0.3 and 0.7 welding to new vertices w1 and w2 give u→w1, w1→w2 and w2→end; a
                    // point welding onto the current start simply extends the next part.
                    for (int i = 0; i <= ts.Count; i++)
                    {
                        double t = i < ts.Count ? ts[i] : 1;
                        // The final step at parameter 1 is never skipped, so the chain always
                        // reaches end.
                        if (i < ts.Count && t - tPrev <= tEps) continue;
                        int w = i < ts.Count ? Root(vertexOf(s.PointAt(t))) : end;
                        if (w != from)
                        {
                            var part = s.Sub(tPrev, t); part.Source = s.Source;
                            tNext.Add(Resplit_Edge(part, from, w));
                            from = w;
                            tPrev = t;
                        }
                    }
                }
                // Only pieces written this round are retested in the next one.
                todo = tNext;
            }
        }

        // Returns the vertex within the merge radius of p, or adds p as a new vertex.
        private int WeldVertex(Vec2 p)
        {
            // Searches the 3×3 cells around p and returns the first vertex within merge in scan
            // order, not necessarily the nearest; a new vertex is filed in its own cell.
            long gx = (long)Math.Floor(p.X / cell), gy = (long)Math.Floor(p.Y / cell);
            for (long dx = -1; dx <= 1; dx++)
                for (long dy = -1; dy <= 1; dy++)
                {
                    if (!vid.TryGetValue(Key(gx + dx, gy + dy), out var bs)) continue;
                    foreach (int b in bs)
                        if (Vertices[b].DistanceTo(p) <= merge) return b;
                }
            int idx = Vertices.Count;
            Vertices.Add(p);
            long ck = Key(gx, gy);
            List<int> bucket;
            if (!vid.TryGetValue(ck, out bucket)) vid[ck] = bucket = new List<int>(2);
            bucket.Add(idx);
            return idx;
        }

        /// <summary>
        /// Weld distance, grid cell size and the cell-to-vertices map used by WeldVertex; all three
        /// are set in Build.
        /// </summary>
        private double merge, cell;
        private Dictionary<long, List<int>> vid;

        // ----------------------------------------------------------------
        // open ends -> bridges to the nearest vertex within the gap
        // ----------------------------------------------------------------
        public int BridgedEnds { get; private set; }

        // Each degree-1 vertex is joined by a straight piece to the nearest other vertex
        // (not its own neighbour) within the gap; on equal distance the busier vertex wins.
        private void BridgeOpenEnds(List<Seg> raw, List<int> ru, List<int> rv, double gap)
        {
            // Degrees count each distinct welded piece once; for a degree-1 vertex, partner holds
            // its only neighbour.
            int nv = Vertices.Count;
            var deg = new int[nv];
            var partner = new int[nv];
            var seen = new DupPieces(Math.Max(Tol * 2, 1e-9));
            for (int k = 0; k < raw.Count; k++)
            {
                int a = ru[k], b = rv[k];
                if (a == b) continue;
                var geom = new Seg(Vertices[a], Vertices[b], raw[k].Bulge, -1);
                if (!seen.Add(a, b, geom.PointAt(0.5))) continue;
                deg[a]++; deg[b]++; partner[a] = b; partner[b] = a;
            }
            // Cells are gap wide, so a 3×3 search covers the gap radius; only vertices with at
            // least one piece are binned.
            var bins = new Dictionary<long, List<int>>();
            for (int v = 0; v < nv; v++)
            {
                if (deg[v] == 0) continue;
                long gx = (long)Math.Floor(Vertices[v].X / gap), gy = (long)Math.Floor(Vertices[v].Y / gap);
                var key = Key(gx, gy);
                List<int> lst;
                if (!bins.TryGetValue(key, out lst)) bins[key] = lst = new List<int>(2);
                lst.Add(v);
            }
            var bridged = new HashSet<(int, int)>();
            int nBridge = 0;
            for (int v = 0; v < nv; v++)
            {
                if (deg[v] != 1) continue;
                Vec2 p = Vertices[v];
                long gx = (long)Math.Floor(p.X / gap), gy = (long)Math.Floor(p.Y / gap);
                int best = -1; double bd = double.MaxValue;
                for (long ddx = -1; ddx <= 1; ddx++)
                    for (long ddy = -1; ddy <= 1; ddy++)
                    {
                        List<int> bs;
                        if (!bins.TryGetValue(Key(gx + ddx, gy + ddy), out bs)) continue;
                        foreach (var o in bs)
                        {
                            if (o == v || o == partner[v]) continue;
                            double d = Vertices[o].DistanceTo(p);
                            if (d > gap) continue;
                            // Distances within 1e-15 of each other count as equal, and the tie
                            // goes to the candidate with the higher degree.
                            if (d < bd - 1e-15 || (Math.Abs(d - bd) <= 1e-15 && deg[o] > deg[best]))
                            { bd = d; best = o; }
                        }
                    }
                if (best < 0) continue;
                // Counts every open end that found a target, even when the same pair was already
                // bridged from the other end; two facing open ends give a count of 2 but add one
                // piece.
                nBridge++;
                var pair = v < best ? (v, best) : (best, v);
                if (!bridged.Add(pair)) continue;
                // Bridges are straight (bulge 0) and carry Source -1.
                raw.Add(new Seg(Vertices[v], Vertices[best], 0, -1));
                ru.Add(v); rv.Add(best);
            }
            BridgedEnds = nBridge;
        }

        // ----------------------------------------------------------------
        // prune dangling spurs (degree-1 chains that lead nowhere)
        // ----------------------------------------------------------------
        private void PruneDangles()
        {
            // Peels degree-1 vertices: removing a vertex's only live piece can drop its neighbour
            // to degree 1, which is queued in turn, so whole spurs disappear while closed loops
            // stay. E.g. a chain a–b–c hanging off a loop at c loses both pieces, and c drops from
            // degree 3 to 2.
            int nv = Vertices.Count;
            var deg = new int[nv];
            var inc = new List<int>[nv];
            for (int i = 0; i < Pieces.Count; i++)
            {
                deg[From[i]]++; deg[To[i]]++;
                (inc[From[i]] ?? (inc[From[i]] = new List<int>())).Add(i);
                (inc[To[i]] ?? (inc[To[i]] = new List<int>())).Add(i);
            }
            var queue = new Queue<int>();
            for (int v = 0; v < nv; v++) if (deg[v] == 1) queue.Enqueue(v);
            while (queue.Count > 0)
            {
                int v = queue.Dequeue();
                // Queue entries can be stale once the degree has already changed.
                if (deg[v] != 1) continue;
                foreach (int pieceIdx in inc[v])
                {
                    if (!Alive[pieceIdx]) continue;
                    Alive[pieceIdx] = false;
                    int other = From[pieceIdx] == v ? To[pieceIdx] : From[pieceIdx];
                    deg[v]--; deg[other]--;
                    if (deg[other] == 1) queue.Enqueue(other);
                    // A degree-1 vertex has exactly one live piece, so the search stops at the
                    // first one found.
                    break;
                }
            }
        }

        // ----------------------------------------------------------------
        // half-edges: half-edge 2i = From->To, 2i+1 = To->From of piece i
        // ----------------------------------------------------------------
        private void Link()
        {
            // Builds the outgoing list per vertex, the face successor of each half-edge, and the
            // connected part of each piece.
            int nv = Vertices.Count;
            outs = new List<int>[nv];
            for (int piece = 0; piece < Pieces.Count; piece++)
            {
                if (!Alive[piece]) continue;
                (outs[From[piece]] ?? (outs[From[piece]] = new List<int>())).Add(2 * piece);
                (outs[To[piece]] ?? (outs[To[piece]] = new List<int>())).Add(2 * piece + 1);
            }
            int twins = Pieces.Count * 2;
            next = new int[twins];
            for (int v = 0; v < twins; v++) next[v] = -1;
            for (int v = 0; v < nv; v++)
            {
                var h = outs[v];
                if (h == null) continue;
                // Ascending Atan2 angle, i.e. counterclockwise order starting just above -π.
                h.Sort((a, b) => CompareOut(a, b));
                for (int k = 0; k < h.Count; k++)
                {
                    int twin = h[k] ^ 1;
                    // Arriving at v along the twin of h[k], the walk leaves on the outgoing
                    // half-edge just before it in counterclockwise order, e.g. with [e0, e1, e2]
                    // the twin of e1 continues on e0 and the twin of e0 wraps to e2.
                    next[twin] = h[(k - 1 + h.Count) % h.Count];
                }
            }
            // connected components via union-find on vertices
            var uf = new int[nv];
            for (int v = 0; v < nv; v++) uf[v] = v;
            int Root(int x)
            {
                for (; uf[x] != x; x = uf[x]) uf[x] = uf[uf[x]];
                return x;
            }
            for (int i = 0; i < Pieces.Count; i++)
            {
                if (!Alive[i]) continue;
                int a = Root(From[i]), b = Root(To[i]);
                if (a != b) uf[a] = b;
            }
            comp = new int[Pieces.Count];
            // Each live piece is labelled by the root of its From vertex; pruned pieces get -1.
            for (int i = 0; i < Pieces.Count; i++) comp[i] = Alive[i] ? Root(From[i]) : -1;
        }

        /// <summary>
        /// An odd half-edge is its piece reversed, an even one the piece as stored.
        /// </summary>
        public Seg HalfSeg(int h) { return (h & 1) != 0 ? Pieces[h >> 1].Reversed() : Pieces[h >> 1]; }
        public int Origin(int h) { return (h & 1) != 0 ? To[h >> 1] : From[h >> 1]; }

        /// <summary>
        /// Orders by the tangent angle at the half-edge's start; angles within 1e-9 of each other,
        /// e.g. a line and an arc leaving in the same direction, are ordered by curvature.
        /// </summary>
        private int CompareOut(int a, int b)
        {
            Seg sa = HalfSeg(a), sb = HalfSeg(b);
            Vec2 da = sa.TangentAt(0), db = sb.TangentAt(0);
            double aa = Math.Atan2(da.Y, da.X), ab = Math.Atan2(db.Y, db.X);
            if (Math.Abs(aa - ab) > 1e-9) return aa.CompareTo(ab);
            return sa.Curvature.CompareTo(sb.Curvature);
        }

        /// <summary>Follows the face boundary starting with half-edge h; null if it does not close.</summary>
        public List<int> Cycle(int h)
        {
            // The guard allows at most one step per half-edge plus two, so a walk that never
            // returns to h ends with null, as does meeting a -1 successor or a dead piece.
            var cycle = new List<int>();
            int cur = h;
            int guard = next.Length + 2;
            do
            {
                if (cur < 0 || !Alive[cur >> 1] || --guard < 0) return null;
                cycle.Add(cur);
                cur = next[cur];
            } while (cur != h);
            return cycle;
        }

        /// <summary>Signed area of a cycle; arcs add the circular segment beyond their chord.</summary>
        public double Area(List<int> cycle)
        {
            // Shoelace sum taken relative to the first point p0; for an arc the fourth Arc output
            // is used as the angle, and r²(a2 − sin a2)/2 is the area between chord and arc, e.g.
            // a2 = π adds πr²/2, a half disc, while a negative a2 adds the negated amount.
            double area = 0;
            if (cycle.Count == 0) return 0;
            Vec2 p0 = HalfSeg(cycle[0]).A;
            foreach (int h in cycle)
            {
                Seg s = HalfSeg(h);
                area += (s.A - p0).Cross(s.B - p0) * 0.5;
                if (s.IsArc)
                {
                    double r, a2, chord;
                    s.Arc(out _, out r, out chord, out a2);
                    area += 0.5 * r * r * (a2 - Math.Sin(a2));
                }
            }
            return area;
        }

        /// <summary>
        /// Uses the undirected piece bounds, which are the same for both half-edges.
        /// </summary>
        public Box Bounds(List<int> cycle)
        {
            Box b = Box.Empty;
            foreach (int h in cycle) b.Add(Pieces[h >> 1].Bounds());
            return b;
        }

        /// <summary>Hits of the ray from p along dir with the live pieces, sorted by ray parameter.</summary>
        public List<(double U, int Piece, double T)> RayHits(Vec2 p, Vec2 dir)
        {
            // Only rays pointing in +x use the grid, querying a zero-height row from p to past the
            // piece extent; any other direction tests every piece. Each result holds the ray
            // parameter, the piece index and the piece parameter.
            var all = new List<(double, int, double)>();
            IEnumerable<int> cand;
            if (dir.Y == 0 && dir.X > 0)
            {
                // Built once; Pieces no longer change after Build, so the grid stays valid.
                if (pieceGrid == null)
                {
                    var boxes = Pieces.Select(s => s.Bounds()).ToList();
                    pieceExtent = Box.Empty;
                    foreach (var b in boxes) pieceExtent.Add(b);
                    pieceGrid = new GridIndex(GridIndex.SuggestCellSize(boxes, pieceExtent), pieceExtent.MinX, pieceExtent.MinY);
                    foreach (var b in boxes) pieceGrid.Add(b);
                }
                // Adding 1 beyond the larger of p.X and the extent keeps the query box valid even
                // when p lies right of every piece.
                cand = pieceGrid.Query(new Box(p.X, p.Y, Math.Max(p.X, pieceExtent.MaxX) + 1, p.Y));
            }
            else cand = Enumerable.Range(0, Pieces.Count);
            var tmp = new List<(double, double)>(2);
            foreach (int i in cand)
            {
                if (!Alive[i]) continue;
                tmp.Clear();
                Intersector.RayAll(p, dir, Pieces[i], tmp);
                foreach (var h in tmp) all.Add((h.Item1, i, h.Item2));
            }
            all.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            return all;
        }

        /// <summary>Face cycle of the last outgoing half-edge at vertex v.</summary>
        public List<int> OuterCycleFromLeftmost(int v)
        {
            // Takes the half-edge with the largest leaving angle at v and walks its face.
            var outs = this.outs[v];
            if (outs == null || outs.Count == 0) return null;
            return Cycle(outs[outs.Count - 1]);
        }

        /// <summary>
        /// Each half-edge contributes its start point, and arcs add interior points about every 5°
        /// (π/36), with at least 2 subdivisions. E.g. a sweep of π/2 gives 18 subdivisions and 17
        /// interior points; the end point comes from the next half-edge.
        /// </summary>
        public List<Vec2> Polygon(List<int> cycle)
        {
            var pts = new List<Vec2>();
            foreach (int h in cycle)
            {
                Seg s = HalfSeg(h);
                pts.Add(s.A);
                if (s.IsArc)
                {
                    int segs = Math.Max(2, (int)Math.Ceiling(Math.Abs(s.Sweep) / (Math.PI / 36)));
                    for (int i = 1; i < segs; i++) pts.Add(s.PointAt((double)i / segs));
                }
            }
            return pts;
        }

        /// <summary>
        /// Even-odd crossing count along a ray toward +x; the strict comparisons with p.Y count a
        /// vertex on the ray once, and they also skip horizontal edges, so the division never has a
        /// zero denominator.
        /// </summary>
        public static bool Contains(List<Vec2> poly, Vec2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>All closed face cycles of the live half-edges, each listed once.</summary>
        public List<List<int>> AllCycles()
        {
            // A half-edge in a found cycle is marked seen with its whole cycle; a half-edge whose
            // walk fails marks only itself.
            var seen = new bool[next.Length];
            var result = new List<List<int>>();
            for (int h = 0; h < next.Length; h++)
            {
                if (seen[h] || !Alive[h >> 1]) continue;
                var c = Cycle(h);
                if (c == null) { seen[h] = true; continue; }
                foreach (int hh in c) seen[hh] = true;
                result.Add(c);
            }
            return result;
        }

        /// <summary>
        /// Per unordered vertex pair, keeps the midpoints already accepted. Add returns false when
        /// a stored midpoint lies within dist of the new one; otherwise it stores the midpoint and
        /// returns true. E.g. with dist 0.2, pieces (3,7) and (7,3) whose midpoints are 0.1 apart
        /// count as duplicates.
        /// </summary>
        private sealed class DupPieces
        {
            private readonly double dist;
            private readonly Dictionary<(int, int), List<Vec2>> mids = new Dictionary<(int, int), List<Vec2>>();
            public DupPieces(double dist) { this.dist = dist; }
            public bool Add(int u, int v, Vec2 m)
            {
                var key = u < v ? (u, v) : (v, u);
                List<Vec2> found;
                if (!mids.TryGetValue(key, out found)) { mids[key] = new List<Vec2> { m }; return true; }
                foreach (var o in found)
                    if (o.DistanceTo(m) <= dist) return false;
                found.Add(m);
                return true;
            }
        }
    }
}
