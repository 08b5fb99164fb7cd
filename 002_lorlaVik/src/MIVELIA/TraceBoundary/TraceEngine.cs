using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MIVELIA.TraceBoundary
{
    public sealed class TraceSettings
    {
        /// <summary>Thu thập cả các mảnh kín lồng bên trong đảo.</summary>
        public bool Nested;

        /// <summary>Dung sai khe hở giữa các đầu mút; 0 = chỉ dung sai số.</summary>
        public double GapTolerance;

        /// <summary>Bật gộp đầu mút theo MergeTolerance.</summary>
        public bool BridgeEndsOnly;

        /// <summary>
        /// Quãng ngoại suy mỗi đầu mút, đơn vị bản vẽ (&lt;=0 = tắt). Tuỳ chọn.
        /// </summary>
        public double ExtendDistance;

        /// <summary>Chế độ tìm đảo bên trong đường bao.</summary>
        public IslandMode Islands = IslandMode.Normal;

        /// <summary>
        /// Bán kính gộp đầu mút khi BridgeEndsOnly bật; nhỏ nhất bằng dung sai số.
        /// </summary>
        public double MergeTolerance;

        /// <summary>
        /// Bỏ các mảnh có diện tích (đơn vị bản vẽ²) nhỏ hơn giá trị này.
        /// &lt;=0 = tắt.
        /// </summary>
        public double MinFaceArea;

        /// <summary>
        /// Bỏ sliver: bỏ các mảnh dạng sợi có độ rộng trung bình (diện tích/chu vi)
        /// nhỏ hơn giá trị này, đơn vị bản vẽ; &lt;0 = tự rút từ GapTolerance,
        /// 0 = tắt.
        /// </summary>
        public double MinFaceWidth;

        public TraceSettings Clone() => (TraceSettings)MemberwiseClone();

    }

    /// <summary>
    /// Bulges[i] belongs to the segment from Points[i] to the next point, wrapping at the end.
    /// </summary>
    public sealed class Loop
    {
        public readonly List<Vec2> Points = new List<Vec2>();
        public readonly List<double> Bulges = new List<double>();

        /// <summary>Diện tích có dấu: dương = ngược chiều kim đồng hồ.</summary>
        public double SignedArea;

        /// <summary>Diện tích tuyệt đối (đơn vị bản vẽ²).</summary>
        public double Area => Math.Abs(SignedArea);

        public Box Bounds;

        /// <summary>Chiều dài đường bao.</summary>
        public double Perimeter;

        /// <summary>
        /// Độ rộng trung bình 2·Diện tích/Chu vi, đơn vị bản vẽ.
        /// </summary>
        public double MeanWidth => Perimeter > 0 ? 2.0 * Area / Perimeter : 0;

        // Các lỗ bên trong mảnh; null nếu không có.
        public List<Loop> Holes;

        /// <summary>Diện tích thực: diện tích trừ các lỗ.</summary>
        public double NetArea => Area - (Holes?.Sum(h => h.Area) ?? 0);
    }

    public sealed class TraceStats
    {
        public int Edges, Pieces, Expansions;
        public long Ms;
        /// <summary>Thông tin dựng đồ thị.</summary>
        public string Build = "";
        /// <summary>
        /// The English text omits expansions and build info.
        /// </summary>
        public override string ToString() => TraceText.English
            ? $"{Edges} edges, {Pieces} pieces, {Ms} ms"
            : $"cạnh {Edges}, mảnh {Pieces}, mở rộng {Expansions} lần, {Ms} ms" + (Build != "" ? " (" + Build + ")" : "");
    }

    public sealed class TraceResult
    {
        public bool Found;
        public string Reason = "";
        public Loop Outer;
        public readonly List<Loop> Islands = new List<Loop>();
        public readonly List<Loop> Children = new List<Loop>();
        public readonly TraceStats Stats = new TraceStats();

        /// <summary>Diện tích đường bao ngoài trừ các đảo.</summary>
        public double NetArea => (Outer?.Area ?? 0) - Islands.Sum(i => i.Area);
    }

    public sealed class TraceAllResult
    {
        /// <summary>Danh sách face kín.</summary>
        public readonly List<Loop> Faces = new List<Loop>();

        /// <summary>Đường bao ngoài của các cụm.</summary>
        public readonly List<Loop> Outers = new List<Loop>();

        /// <summary>Số lượng face bị bỏ qua vì quá nhỏ.</summary>
        public int Filtered;
        public readonly TraceStats Stats = new TraceStats();
    }

    /// <summary>
    /// Traces closed boundaries around a point, or all faces, over a planar graph
    /// built from segments and arcs. Coordinates are shifted to a local origin;
    /// results are returned in world coordinates.
    /// </summary>
    public sealed class TraceEngine
    {
        private readonly GridIndex index;
        private readonly List<Seg> segs = new List<Seg>();
        private readonly Vec2 origin;           // gốc tọa độ nội bộ
        private readonly double tol;
        private readonly TraceSettings opt;
        private readonly Box extent;

        public TraceEngine(IEnumerable<Seg> worldSegs, TraceSettings settings = null)
        {
            opt = settings ?? new TraceSettings();

            // Dời tọa độ về tâm khung bao để tránh mất độ chính xác với tọa độ lớn.
            var raw = worldSegs.ToList();
            var wb = Box.Empty;
            foreach (var s in raw) wb.Add(s.Bounds());
            origin = wb.IsEmpty ? new Vec2(0, 0) : wb.Center;
            // Tolerance scales with drawing size, e.g. size 2,000,000 gives 0.002; size 0.5 gives
            // 1e-9.
            tol = Math.Max(1e-9 * Math.Max(wb.IsEmpty ? 1 : wb.Size, 1), 1e-10);
            var merge = new List<Seg>(raw.Count);

            foreach (var s in raw)
                merge.Add(new Seg(s.A - origin, s.B - origin, s.Bulge, s.Source));

            if (opt.ExtendDistance > 0)
            {
                merge = EdgeExtender.Extend(merge, opt.ExtendDistance, tol,
                                            Gap, out int extended);
                ExtendedEnds = extended;
            }

            var boxes = new List<Box>(merge.Count);
            extent = Box.Empty;
            foreach (var s in merge)
            {
                // Only straight zero-length segments are dropped; arcs are kept even when their
                // ends coincide.
                bool zeroLen = s.A.DistanceTo(s.B) <= tol && !s.IsArc;
                if (zeroLen) continue;
                var b = s.Bounds();
                segs.Add(s);
                boxes.Add(b);
                extent.Add(b);
            }
            index = new GridIndex(GridIndex.SuggestCellSize(boxes, extent),
                                  extent.MinX, extent.MinY);
            // Boxes are added in the same order as segs, so ids returned by index.Query address
            // segs directly.
            foreach (var b in boxes) index.Add(b);
        }

        public int EdgeCount => segs.Count;
        /// <summary>Số đầu mút đã được ngoại suy.</summary>
        public int ExtendedEnds { get; }

        /// <summary>
        /// Gap is never below tol.
        /// </summary>
        private double Gap => Math.Max(opt.GapTolerance, tol);

        /// <summary>
        /// -1 is passed when BridgeEndsOnly is off.
        /// </summary>
        private double Merge => opt.BridgeEndsOnly
            ? Math.Max(opt.MergeTolerance, tol) : -1;

        private PlanarGraph NewGraph(IList<Seg> s) => new PlanarGraph(s, tol, Gap, Merge);

        /// <summary>Mảnh bị xem là rác (diện tích hoặc độ rộng quá nhỏ).</summary>
        private bool IsSliver(Loop l)
        {
            // A negative MinFaceWidth uses Gap only when GapTolerance is positive, otherwise width
            // filtering is off.
            double w = opt.MinFaceWidth < 0
                ? (opt.GapTolerance > 0 ? Gap : 0) : opt.MinFaceWidth;
            // && binds tighter than ||, so either test alone marks a sliver.
            return opt.MinFaceArea > 0 && l.Area < opt.MinFaceArea
                || w > 0 && l.MeanWidth < w;
        }

        /// <summary>Gap tolerance có hiệu lực (giống phạm vi face finder).</summary>
        public double EffectiveGap => Gap;
        public double Tolerance => tol;

        /// <summary>Kiểm tra các đầu mút hở còn lại và khuyến nghị dung sai phủ.</summary>
        public GapReport AnalyzeGaps()
        {
            var r = GapAdvisor.Analyze(segs);
            for (int k = 0; k < r.Ends.Count; k++)
            {
                var e = r.Ends[k]; e.Point += origin; e.Nearest += origin;
                r.Ends[k] = e;
            }
            return r;
        }

        /// <summary>Đồ thị toàn cục đầy đủ giữ cache (dựng lại khi số đoạn thay đổi).</summary>
        private PlanarGraph FullGraph()
        {
            // cacheEdges can also hold a local graph's edge count, so a smaller cached window
            // triggers a full rebuild here.
            if (cacheG == null || cacheEdges != segs.Count)
            {
                cacheG = NewGraph(segs);
                // The window covers the whole extent plus Gap, so any TraceAt window inside it
                // reuses this graph.
                cacheW = extent.Inflate(extent.Size * 1e-6 + Gap);
                cacheEdges = segs.Count;
            }
            return cacheG;
        }
        private PlanarGraph cacheG;
        private Box cacheW;
        private int cacheEdges;
        /// <summary>Số đoạn tối đa để dựng đồ thị toàn cục một lần; trên mức này
        /// mỗi cửa sổ chỉ dựng cục bộ.</summary>
        public static int FullGraphLimit = 50000;

        public TraceResult TraceAt(Vec2 worldPoint)
        {
            var sw = Stopwatch.StartNew();
            var res = new TraceResult();
            Vec2 p = worldPoint - origin;

            // p is already local, as is extent; with no segments extent is empty.
            if (segs.Count == 0 || !extent.Contains(p))
            {
                res.Reason = TraceText.T("Điểm nằm ngoài phạm vi các đối tượng", "Point is outside the extents of the objects"); return res;
            }

            // Bán kính cửa sổ ban đầu theo khoảng cách tia đến cạnh đầu tiên,
            // tăng dần để chỉ dựng phần đồ thị liên quan.
            double first = FirstHitDistance(p);
            // No segment crosses the +X ray, so nothing can enclose p.
            if (first == double.MaxValue)
            { res.Reason = TraceText.T("Không có đối tượng bao quanh điểm", "No objects enclose the point"); return res; }

            PlanarGraph g = null;
            List<int> face = null;
            // Half-width is twice the first ray hit, at least two grid cells, e.g. hit 3 and cell
            // 10 give w 20.
            double w = Math.Max(2 * first, 2 * index.CellSize);
            // Đồ thị toàn cục được dựng một lần và tái dùng nếu số đoạn không vượt giới hạn.
            if (segs.Count <= FullGraphLimit && cacheEdges != segs.Count)
            {
                FullGraph();
                res.Stats.Build = cacheG.BuildInfo;
            }
            // After 40 attempts face stays null and the point is reported as not enclosed.
            for (int attempt = 0; attempt < 40; attempt++)
            {
                var win = new Box(p.X - w, p.Y - w, p.X + w, p.Y + w);
                // A window covering the extent becomes the same inflated box as cacheW, so the
                // coverage test against the cache matches.
                if (win.MinX <= extent.MinX && win.MinY <= extent.MinY
                    && win.MaxX >= extent.MaxX && win.MaxY >= extent.MaxY)
                    win = extent.Inflate(extent.Size * 1e-6 + Gap);

                // Dùng đồ thị cache nếu nó phủ cửa sổ, ngược lại dựng đồ thị cục bộ.
                bool full;
                // The cached graph is used when it holds every segment or its window covers this
                // one; the window is then widened to cacheW for the checks below.
                if (cacheG != null && (cacheEdges == segs.Count ||
                                       cacheW.MinX <= win.MinX && cacheW.MinY <= win.MinY
                                       && cacheW.MaxX >= win.MaxX && cacheW.MaxY >= win.MaxY))
                {
                    win = cacheW;
                    g = cacheG;
                    res.Stats.Edges = cacheEdges;
                }
                else
                {
                    var ids = index.Query(win);
                    g = NewGraph(ids.Select(i => segs[i]).ToList());
                    res.Stats.Build = g.BuildInfo;
                    res.Stats.Edges = ids.Count;
                    // Đồ thị cục bộ lớn: giữ làm cache cho lần sau.
                    if (ids.Count >= 20000 && (cacheG == null || cacheEdges < ids.Count))
                    {
                        cacheG = g; cacheW = win; cacheEdges = ids.Count;
                    }
                }
                // With all edges or the whole extent covered, a missing face is final.
                full = res.Stats.Edges == segs.Count
                       || win.MinX <= extent.MinX && win.MinY <= extent.MinY
                       && win.MaxX >= extent.MaxX && win.MaxY >= extent.MaxY;
                res.Stats.Pieces = g.Pieces.Count;

                face = FaceContaining(g, p);
                if (face == null)
                {
                    if (full) break;           // đồ thị đầy đủ: không có mặt chứa điểm
                    // Doubling stops once 4w reaches extent.Size; w then jumps to twice
                    // extent.Size.
                    w = 4 * w >= extent.Size ? 2 * extent.Size : 2 * w;
                    res.Stats.Expansions++; continue;
                }
                Box fb = g.Bounds(face);
                // A face is accepted only when its bounds sit inside the window with a 2·Gap
                // margin, since edges beyond the window could still change it.
                if (full || win.ContainsStrict(fb, 2 * Gap))
                    break;                     // đường bao nằm trọn trong cửa sổ
                // The new half-width is at least twice the face's farthest bound from p, e.g. p
                // (0,0), bounds x -5..50, w 20 give w = 100.
                w = 2 * Math.Max(w, Math.Max(Math.Max(Math.Abs(fb.MinX - p.X), Math.Abs(fb.MaxX - p.X)),
                    Math.Max(Math.Abs(fb.MinY - p.Y), Math.Abs(fb.MaxY - p.Y))));
                // The face is dropped so the next pass traces again in the larger window.
                face = null;
                res.Stats.Expansions++;
            }
            if (face == null)
            { res.Reason = TraceText.T("Điểm không nằm trong vùng kín", "Point is not inside a closed area"); res.Stats.Ms = sw.ElapsedMilliseconds; return res; }

            res.Found = true;
            res.Outer = ToLoop(g, face);

            // Tìm đảo và mảnh lồng bên trong đường bao.
            if (opt.Islands != IslandMode.Easy || opt.Nested)
                FindIslands(g, face, res);

            res.Stats.Ms = sw.ElapsedMilliseconds;
            return res;
        }

        /// <summary>Tia từ p theo +X: khoảng cách tới cạnh gần nhất.</summary>
        private double FirstHitDistance(Vec2 p)
        {
            double best = double.MaxValue;
            // A flat box from p past the right edge gathers candidates for the +X ray.
            var line = new Box(p.X, p.Y, extent.MaxX + 1, p.Y);
            foreach (int i in index.Query(line))
            {
                if (!Intersector.Ray(p, new Vec2(1, 0), segs[i], out double t, out _)) continue;
                if (t < best) best = t;
            }
            return best == double.MaxValue ? double.MaxValue : best;
        }

        /// <summary>
        /// +X first matches FirstHitDistance; the others are fallbacks tried in order.
        /// </summary>
        private static readonly Vec2[] Dirs =
        {
            new Vec2(1, 0),
            new Vec2(Math.Cos(0.7311), Math.Sin(0.7311)),
            new Vec2(Math.Cos(2.2137), Math.Sin(2.2137)),
            new Vec2(Math.Cos(3.9473), Math.Sin(3.9473)),
            new Vec2(Math.Cos(5.1309), Math.Sin(5.1309))
        };

        /// <summary>
        /// Tìm mặt chứa p bằng tia theo từng hướng: với mỗi thành phần bị tia cắt,
        /// lấy chu trình bên trái cạnh; chu trình có diện tích dương là mặt bao quanh.
        /// Khi tia đi quá sát đầu mút cạnh thì thử hướng kế tiếp.
        /// </summary>
        private List<int> FaceContaining(PlanarGraph g, Vec2 p)
        {
            foreach (var d in Dirs)
            {
                var hit = new HashSet<int>();
                bool degenerate = false;
                foreach (var (t, eid, ta) in g.RayHits(p, d))
                {
                    int comp = g.ComponentOf(eid);
                    // Each cluster is tested only at its first hit.
                    if (hit.Contains(comp)) continue;
                    // tia chạm quá sát đầu mút cạnh: thử hướng khác
                    double hw = g.Pieces[eid].Length * Math.Min(ta, 1 - ta);
                    if (hw < 10 * g.Tol) { degenerate = true; break; }
                    var tan = g.Pieces[eid].TangentAt(ta);
                    // The side is picked from the cross product of the tangent and the reversed
                    // ray; half-edges 2·eid and 2·eid+1 are the two directions of piece eid, and
                    // ">> 1" maps a half-edge back to its piece.
                    int he = tan.Cross(d * -1) > 0 ? 2 * eid : 2 * eid + 1;   // trái
                    var c = g.Cycle(he);
                    // A positive (counter-clockwise) cycle encloses p; a negative one is that
                    // cluster's outline seen from outside, so the next cluster is tried.
                    if (c != null && g.Area(c) > 0) return c;   // mặt bao quanh điểm
                    hit.Add(comp);
                }
                // Only a degenerate ray moves on to the next direction; a clean ray that found no
                // enclosing face is final.
                if (!degenerate) return null;   // tia hợp lệ nhưng không có mặt bao quanh
            }
            return null;
        }

        // ---------------- đảo ----------------

        private void FindIslands(PlanarGraph g, List<int> outer, TraceResult res)
        {
            // ">> 1" turns a half-edge id into a piece id.
            int outerComp = g.ComponentOf(outer[0] >> 1);
            var outerPoly = g.Polygon(outer);
            Box ob = g.Bounds(outer);

            // Một thành phần = một cụm; đại diện là đỉnh trái nhất (rồi thấp nhất).
            var comps = new Dictionary<int, (Box bounds, int rep, int repEdge)>();
            for (int eid = 0; eid < g.Pieces.Count; eid++)
            {
                if (!g.Alive[eid]) continue;
                int comp = g.ComponentOf(eid);
                if (comp == outerComp) continue;
                Box eb = g.Pieces[eid].Bounds();
                if (!comps.TryGetValue(comp, out var c))
                    c = (Box.Empty, g.From[eid], eid);
                c.bounds.Add(eb);
                // đỉnh trái nhất: min(x, y)
                foreach (int v in new[] { g.From[eid], g.To[eid] })
                {
                    var pv = g.Vertices[v]; var pr = g.Vertices[c.rep];
                    // The leftmost, then lowest, vertex lies on the cluster's outer boundary,
                    // which OuterCycleFromLeftmost starts from.
                    if (pv.X < pr.X || pv.X == pr.X && pv.Y < pr.Y) c.rep = v;
                }
                comps[comp] = c;
            }

            // Cụm nằm trong đường bao ngoài: lấy vòng ngoài của cụm làm ứng viên đảo.
            var cand = new List<(int comp, List<int> cyc, List<Vec2> poly, Box bounds, double Area)>();
            foreach (var kv in comps)
            {
                var c = kv.Value;
                // Bounds are a quick reject before the polygon test.
                if (c.bounds.MinX < ob.MinX || c.bounds.MaxX > ob.MaxX ||
                    c.bounds.MinY < ob.MinY || c.bounds.MaxY > ob.MaxY) continue;
                // One edge midpoint stands for the whole cluster.
                if (!PlanarGraph.Contains(outerPoly,
                        g.Pieces[c.repEdge].PointAt(0.5))) continue;
                var cyc = g.OuterCycleFromLeftmost(c.rep);
                // A cluster's outer cycle runs clockwise; the area is stored positive.
                if (cyc == null || g.Area(cyc) >= 0) continue;
                cand.Add((kv.Key, cyc, g.Polygon(cyc), g.Bounds(cyc), -g.Area(cyc)));
            }

            // Các mảnh kín lồng trong đảo.
            if (opt.Nested && cand.Count > 0)
            {
                var onCand = new HashSet<int>(cand.Select(x => x.comp));
                foreach (var cyc in g.AllCycles())
                {
                    if (!onCand.Contains(g.ComponentOf(cyc[0] >> 1))) continue;
                    // Cycles at or below 100·tol², including every clockwise outline, are skipped.
                    if (g.Area(cyc) <= 100 * tol * tol) continue;
                    var loop = ToLoop(g, cyc);
                    if (!IsSliver(loop))
                        res.Children.Add(loop);
                }
            }

            // Easy mode returns after collecting nested children, with no islands.
            if (opt.Islands == IslandMode.Easy) return;
            foreach (var isl in cand)
            {
                var probe = isl.poly[0];
                // An island inside a larger candidate is dropped, keeping only outermost islands.
                if (cand.Any(o => o.comp != isl.comp && o.Area > isl.Area
                        && o.bounds.Contains(probe) && PlanarGraph.Contains(o.poly, probe)))
                    continue;      // nằm trong đảo khác
                res.Islands.Add(ToLoop(g, isl.cyc));
            }
        }

        // ---------------- toàn cục ---------------- 

        public TraceAllResult TraceAll()
        {
            var sw = Stopwatch.StartNew();
            var res = new TraceAllResult();
            PlanarGraph g = FullGraph();
            res.Stats.Build = g.BuildInfo;
            res.Stats.Edges = segs.Count;
            res.Stats.Pieces = g.Pieces.Count;
            // E.g. tol 0.002 gives minArea 0.0004 drawing units².
            double minArea = 100 * tol * tol;
            var holes = new List<(List<int> cyc, List<Vec2> poly, double area)>();
            var faces = new List<(Loop l, int comp, List<Vec2> pts, Box b)>();
            foreach (var cyc in g.AllCycles())
            {
                double a = g.Area(cyc);
                // Positive cycles are faces, negative ones are cluster outlines, and near-zero
                // ones are ignored.
                if (a > minArea)
                {
                    var l = ToLoop(g, cyc);
                    // Slivers are counted and never become hosts for holes.
                    if (IsSliver(l)) { res.Filtered++; continue; }
                    res.Faces.Add(l);
                    faces.Add((l, g.ComponentOf(cyc[0] >> 1), null, g.Bounds(cyc)));
                }
                else if (a < -minArea)
                    holes.Add((cyc, g.Polygon(cyc), -a));
            }
            // The same negative cycles serve as holes of host faces and as Outers candidates.
            AttachHoles(g, holes, faces);
            foreach (var o in holes)
            {
                var probe = o.poly[0];
                // An outline is kept only if no larger outline contains its first vertex.
                if (holes.Any(x => x.area > o.area && PlanarGraph.Contains(x.poly, probe)))
                    continue;   // nằm trong vòng ngoài lớn hơn
                var l = ToLoop(g, o.cyc);
                // Outlines are clockwise; reversing makes them positive like Faces.
                Reverse(l);     // đổi sang chiều dương
                res.Outers.Add(l);
            }
            res.Stats.Ms = sw.ElapsedMilliseconds;
            return res;
        }

        /// <summary>
        /// Gán mỗi vòng ngoài (diện tích âm) làm lỗ cho mặt nhỏ nhất thuộc thành phần
        /// khác có diện tích lớn hơn và chứa điểm đầu của vòng.
        /// </summary>
        private void AttachHoles(PlanarGraph g,
            List<(List<int> cyc, List<Vec2> poly, double area)> outers,
            List<(Loop l, int comp, List<Vec2> pts, Box b)> faces)
        {
            if (outers.Count == 0 || faces.Count == 0) return;
            var boxes = faces.Select(f => f.b).ToList();
            var ext = Box.Empty;
            foreach (var b in boxes) ext.Add(b);
            var idx = new GridIndex(GridIndex.SuggestCellSize(boxes, ext), ext.MinX, ext.MinY);
            foreach (var b in boxes) idx.Add(b);
            var pts = new List<Vec2>[faces.Count];

            foreach (var o in outers)
            {
                int comp = g.ComponentOf(o.cyc[0] >> 1);
                var probe = o.poly[0];
                int best = -1; double bestA = double.MaxValue;
                foreach (int i in idx.Query(new Box(probe.X, probe.Y, probe.X, probe.Y)))
                {
                    var f = faces[i];
                    // Own-component faces, faces not larger than the hole and faces no smaller
                    // than the current best are skipped, so the smallest containing face wins.
                    if (f.comp == comp || f.l.Area <= o.area || f.l.Area >= bestA)
                        continue;
                    // The polygon is built lazily and reused across outlines.
                    if (pts[i] == null) pts[i] = LocalPolygon(f.l);
                    if (!PlanarGraph.Contains(pts[i], probe)) continue;
                    best = i; bestA = f.l.Area;
                }
                // A hole with no host still reaches Outers if it is outermost.
                if (best < 0) continue;   // lỗ độc lập
                var hole = ToLoop(g, o.cyc);
                var host = faces[best].l;
                (host.Holes ?? (host.Holes = new List<Loop>())).Add(hole);
            }
        }

        /// <summary>
        /// Loop points are world coordinates; they are shifted back to compare with local probes.
        /// Arcs become chords of at most 5°, at least 2, e.g. 90° gives 18.
        /// </summary>
        private List<Vec2> LocalPolygon(Loop l)
        {
            var r = new List<Vec2>();
            int n = l.Points.Count;
            for (int i = 0; i < n; i++)
            {
                var e = new Seg(l.Points[i] - origin,
                                l.Points[(i + 1) % n] - origin, l.Bulges[i], -1);
                r.Add(e.A);
                if (e.IsArc)
                {
                    int seg = Math.Max(2, (int)Math.Ceiling(
                        Math.Abs(e.Sweep) / (5 * Math.PI / 180)));
                    for (int k = 1; k < seg; k++) r.Add(e.PointAt((double)k / seg));
                }
            }
            return r;
        }

        private Loop ToLoop(PlanarGraph g, List<int> cyc)
        {
            // SignedArea comes from the graph cycle; Perimeter is summed from the simplified
            // segments.
            var l = new Loop { SignedArea = g.Area(cyc), Bounds = Box.Empty };
            // Gộp các đoạn liền nhau cùng phương / cùng cung rồi đưa về tọa độ thế giới.
            foreach (var e in Simplify(cyc.Select(h => g.HalfSeg(h)).ToList()))
            {
                l.Points.Add(e.A + origin);
                l.Bulges.Add(e.IsArc ? e.Bulge : 0);
                Box b = e.Bounds();
                // Segment boxes are used so arc bulges beyond their endpoints count.
                l.Bounds.Add(new Vec2(b.MinX + origin.X, b.MinY + origin.Y));
                l.Bounds.Add(new Vec2(b.MaxX + origin.X, b.MaxY + origin.Y));
                l.Perimeter += e.Length;
            }
            return l;
        }

        /// <summary>Đảo chiều vòng: thứ tự đỉnh, dấu bulge và dấu diện tích.</summary>
        private static void Reverse(Loop l)
        {
            int m = l.Points.Count;
            var rp = new List<Vec2>(m); var rb = new List<double>(m);
            for (int i = m - 1; i >= 0; i--)
            {
                // New vertex i is the old end of segment i, so the negated bulge i stays paired
                // with its segment, e.g. m=3 starts with P0 and -b2.
                rp.Add(l.Points[(i + 1) % m]);
                rb.Add(-l.Bulges[i]);   // cung đổi chiều
            }
            l.Points.Clear(); l.Points.AddRange(rp);
            l.Bulges.Clear(); l.Bulges.AddRange(rb);
            l.SignedArea = -l.SignedArea;
        }

        /// <summary>
        /// Ghép các cặp đoạn liên tiếp: hai đoạn thẳng cùng phương, hoặc hai cung
        /// cùng tâm, cùng bán kính và cùng chiều, cho tới khi không ghép thêm được.
        /// </summary>
        private List<Seg> Simplify(List<Seg> s)
        {
            var list = new List<Seg>(s);
            bool changed = true;
            // Merging stops at two segments so a loop never collapses further.
            while (changed && list.Count > 2)
            {
                changed = false;
                for (int i = 0; i < list.Count && list.Count > 2; i++)
                {
                    // For the last element j wraps to 0, so the last and first segments can merge;
                    // removing index 0 shifts the list, hence i--.
                    int j = (i + 1) % list.Count;
                    if (!TryMerge(list[i], list[j], out var m)) continue;
                    list[i] = m;
                    list.RemoveAt(j);
                    if (j < i) i--;
                    changed = true;
                }
            }
            return list;
        }

        private bool TryMerge(Seg a, Seg b, out Seg m)
        {
            m = default;
            if (!a.IsArc && !b.IsArc)
            {
                var va = a.B - a.A; var vb = b.B - b.A;
                // Only same-direction (positive dot), nearly parallel pairs merge: |cross| must
                // not exceed tol·(|va|+|vb|).
                if (va.Dot(vb) <= 0 || Math.Abs(va.Cross(vb)) > tol * (va.Length + vb.Length)) return false;
                var mm = new Seg(a.A, b.B, 0, -1);
                // The shared point must also lie within tol of the joined line.
                if (mm.DistanceTo(a.B, out _) > tol) return false;
                m = mm; return true;
            }
            if (a.IsArc && b.IsArc)
            {
                a.Arc(out var ca, out double ra, out _, out double sa);
                b.Arc(out var cb, out double rb, out _, out double sb);
                if (Math.Sign(sa) != Math.Sign(sb) || ca.DistanceTo(cb) > tol ||
                    Math.Abs(ra - rb) > tol) return false;
                double sw = sa + sb;
                // One bulge cannot express a full turn, because tan(2π/4) is unbounded.
                if (Math.Abs(sw) >= 2 * Math.PI - 1e-9) return false;   // gần trọn vòng: không ghép
                // Bulge is tan(sweep/4), e.g. two 90° arcs give 180° and bulge tan(π/4) = 1.
                m = new Seg(a.A, b.B, Math.Tan(sw / 4), a.Source); return true;
            }
            return false;
        }
    }
}
