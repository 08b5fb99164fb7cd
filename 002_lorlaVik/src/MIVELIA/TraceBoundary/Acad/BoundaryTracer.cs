/*
 * Turns drawing entities into 2D edge segments inside one open-close transaction, then builds a
 * TraceEngine from them; all later trace and gap queries go through that engine. With autoGap, a
 * gap analysis of the collected segments can raise the gap tolerance before the engine is built.
 * The static helpers turn traced loops into closed polylines, or into one region with the islands
 * subtracted. The caller owns every polyline and region they return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Poly = ZwSoft.ZwCAD.DatabaseServices.Polyline;

namespace MIVELIA.TraceBoundary.Acad
{
    public sealed class BoundaryTracer
    {
        private readonly TraceEngine engine;
        public int EdgeCount => engine.EdgeCount;
        public int ExtendedEnds => engine.ExtendedEnds;
        public int SkippedObjects { get; }
        public long CollectMs { get; }
        public double UsedGap => engine.EffectiveGap;
        /// <summary>
        /// Stays null unless the constructor ran with autoGap or AnalyzeGaps has been called;
        /// AnalyzeGaps overwrites it.
        /// </summary>
        public GapReport Gaps { get; private set; }

        /// <summary>
        /// ids null → ทุก entity ใน space ปัจจุบัน
        /// </summary>
        public BoundaryTracer(Database db, IEnumerable<ObjectId> ids, TraceSettings settings,
                              CollectOptions collect = null, bool autoGap = false)
        {
            // Read only after the transaction block, so CollectMs also covers gap analysis and
            // engine construction, not just edge collection.
            var sw = Stopwatch.StartNew();
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                ids = ids ?? ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                    .Cast<ObjectId>().ToList();
                var coll = new EdgeCollector(tr, collect);
                coll.AddRange(ids);
                SkippedObjects = coll.Skipped;
                settings = settings ?? new TraceSettings();
                if (autoGap)
                {
                    Gaps = GapAdvisor.Analyze(coll.Segs);
                    // Example: GapTolerance 0.5 with Suggested 1.2 builds new settings with 1.2,
                    // while Suggested 0.3 keeps 0.5; a new object is made, so the caller's
                    // settings are left unchanged.
                    if (Gaps.Suggested > settings.GapTolerance)        // ใช้ค่าแนะนำเมื่อมากกว่าค่าที่ตั้งไว้เท่านั้น
                        settings = new TraceSettings {
                            Islands = settings.Islands, Nested = settings.Nested,
                            ExtendDistance = settings.ExtendDistance,
                            GapTolerance = Gaps.Suggested
                        };
                }
                engine = new TraceEngine(coll.Segs, settings);
                tr.Commit();
            }
            CollectMs = sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// Only X and Y of the pick point reach the engine; Z is dropped.
        /// </summary>
        public TraceResult TraceAt(Point3d wcs) => engine.TraceAt(new Vec2(wcs.X, wcs.Y));
        public TraceAllResult TraceAll() => engine.TraceAll();
        public GapReport AnalyzeGaps() => Gaps = engine.AnalyzeGaps();

        /// <summary>loop → Polyline ปิด</summary>
        public static Poly ToPolyline(Loop l)
        {
            // Bulges must have at least as many entries as Points; bulge i curves the segment
            // leaving vertex i.
            var pl = new Poly(l.Points.Count);
            for (int i = 0; i < l.Points.Count; i++)
                pl.AddVertexAt(i, new Point2d(l.Points[i].X, l.Points[i].Y), l.Bulges[i], 0, 0);
            // Closing the polyline makes the last bulge apply to the segment from the last vertex
            // back to the first.
            pl.Closed = true;
            return pl;
        }

        /// <summary>พื้น + เกาะ (+ ลูก ถ้า includeChildren)</summary>
        public static List<Poly> ToPolylines(TraceResult r, bool includeChildren)
        {
            var list = new List<Poly>();
            // An empty list means nothing was found; otherwise the outer loop is first, then
            // islands, then children if asked.
            if (!r.Found) return list;
            list.Add(ToPolyline(r.Outer));
            foreach (var i in r.Islands) list.Add(ToPolyline(i));
            if (includeChildren) foreach (var c in r.Children) list.Add(ToPolyline(c));
            return list;
        }

        /// <summary>region ของพื้นลบเกาะ; สร้าง region ของพื้นไม่ได้ → null</summary>
        public static Region ToRegion(TraceResult r)
        {
            if (!r.Found) return null;
            Region outer = null;
            // The temporary polyline only feeds region creation and is disposed right after; only
            // the first created region is used as the floor.
            using (var op = ToPolyline(r.Outer))
            {
                var exploded = Region.CreateFromCurves(new DBObjectCollection { op });
                if (exploded.Count == 0) return null;
                outer = (Region)exploded[0];
            }
            foreach (var isl in r.Islands)
            {
                using (var ip = ToPolyline(isl))
                {
                    var exploded = Region.CreateFromCurves(new DBObjectCollection { ip });
                    if (exploded.Count == 0) continue;      // ข้าม hole ที่สร้าง region ไม่ได้
                    // Each island region is subtracted and then disposed, so the returned region
                    // is the only one the caller has to dispose.
                    using (var ir = (Region)exploded[0]) outer.BooleanOperation(BooleanOperationType.BoolSubtract, ir);
                }
            }
            return outer;
        }
    }
}
