/*
 * Walks drawing entities and turns their curves into 2D segments in world XY, each tagged with the
 * index of the top-level object it came from. Block references are expanded recursively with their
 * transforms composed, and regions are exploded. Entities on off or frozen layers, invisible
 * entities, and those matching Exclude are counted as skipped. Text, hatch, dimensions and points
 * are dropped without counting. Every segment passes through Emit, where the xclip boundaries of
 * all enclosing inserts cut it. Lines, arcs, circles and polylines map to straight or bulged
 * segments directly, and other curves are split into straight chords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.DatabaseServices.Filters;
using ZwSoft.ZwCAD.Geometry;
using Poly = ZwSoft.ZwCAD.DatabaseServices.Polyline;
using Line = ZwSoft.ZwCAD.DatabaseServices.Line;

namespace MIVELIA.TraceBoundary.Acad
{
    public sealed class CollectOptions
    {
        /// <summary>ค่าความคลาดของการแปลงเส้นโค้งเป็นเส้นตรง; 0 → 1e-6 เท่าของความยาวเส้น</summary>
        public double CurveTolerance;
        public bool IncludeBlocks = true;
        public bool SkipHiddenLayers = true;
        /// <summary>optional filter: entity → true = ทิ้ง</summary>
        public Func<Entity, bool> Exclude;
        public int MaxBlockDepth = 8;
        /// <summary>ถือ xclip (spatial filter) เป็นขอบ: ตัดเส้นใน block ตามขอบ clip</summary>
        public bool ApplyXclip = true;
    }

    public sealed class EdgeCollector
    {
        private readonly Transaction tr;
        private readonly CollectOptions opt;
        /// <summary>
        /// Caches the off-or-frozen state per layer id, so each layer record is opened at most once
        /// per collector.
        /// </summary>
        private readonly Dictionary<ObjectId, bool> hidden = new Dictionary<ObjectId, bool>();
        public readonly List<Seg> Segs = new List<Seg>();
        /// <summary>ObjectId ต้นทางของแต่ละ source index ที่ seg อ้างถึง</summary>
        public readonly List<ObjectId> Sources = new List<ObjectId>();
        /// <summary>
        /// Counts entities dropped as invisible, hidden or excluded, and curves whose conversion
        /// threw; entity types ignored on purpose are not counted.
        /// </summary>
        public int Skipped;

        public EdgeCollector(Transaction tr, CollectOptions opt = null)
        { this.tr = tr; this.opt = opt ?? new CollectOptions(); }

        public void AddRange(IEnumerable<ObjectId> ids)
        {
            foreach (ObjectId id in ids)
            {
                // A lookup that yields no Entity is passed over before a source index is reserved,
                // so Sources stays aligned with what was actually ingested.
                var e = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                if (e == null) continue; // erased/proxy ไม่นับเป็น skip
                int src = Sources.Count; Sources.Add(id);   // 1 owner อาจขยาย INSERT หลาย seg → 1 source
                AddEntity(e, Matrix3d.Identity, false, src: src, depth: 0);
            }
        }

        /// <summary>single-object ingest</summary>
        public void Add(Entity e)
        {
            int src = Sources.Count; Sources.Add(e.ObjectId);
            AddEntity(e, Matrix3d.Identity, false, src: src, depth: 0);
        }

        private bool Hidden(ObjectId layerId)
        {
            if (!opt.SkipHiddenLayers || layerId.IsNull) return false;
            bool h;
            if (!hidden.TryGetValue(layerId, out h))
            {
                var ltr = (LayerTableRecord)tr.GetObject(layerId, OpenMode.ForRead);
                hidden[layerId] = h = ltr.IsOff || ltr.IsFrozen;
            }
            return h;
        }

        private void AddEntity(Entity e, Matrix3d xf, bool transformed, int src, int depth)
        {
            // These checks run before any type dispatch, so a hidden block reference drops its
            // whole contents and counts as one skip.
            if (!e.Visible || Hidden(e.LayerId) || (opt.Exclude != null && opt.Exclude(e)))
            { Skipped++; return; }

            // ข้าม hatch, ข้อความ, มิติ, leader และจุด
            if (e is Hatch || e is DBText || e is MText || e is Dimension || e is Leader || e is MLeader || e is DBPoint)
                return;

            if (e is BlockReference br)
            {
                // With the default depth 8, inserts at depths 0 to 7 are expanded; an insert found
                // at depth 8 is ignored, but plain curves at depth 8 are still added.
                if (!opt.IncludeBlocks || depth >= opt.MaxBlockDepth) return;
                // Table derives from BlockReference, so without this check its internal block
                // would be expanded like an ordinary insert.
                if (br is Table) return;
                var m = xf * br.BlockTransform;
                var btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                // xclip: spatial filter ใน extension dictionary ของ INSERT (ACAD_FILTER/SPATIAL)
                ClipRegion clip = opt.ApplyXclip && tr != null ? XclipOf(br, xf) : null;
                // Clips act as a stack: pushed before the block's entities are walked and popped
                // in finally, so a clip only cuts geometry inside its own insert, even if a nested
                // call throws.
                if (clip != null) clips.Add(clip);
                try
                {
                    foreach (ObjectId id in btr)
                    {
                        var sub = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                        if (sub is AttributeDefinition) continue;
                        if (sub != null) AddEntity(sub, m, transformed: true, src, depth + 1);
                    }
                }
                finally { if (clip != null) clips.RemoveAt(clips.Count - 1); }
                return;
            }
            if (e is Region reg)
            {
                // แตก region เป็นเส้นขอบ
                var exploded = new DBObjectCollection();
                // If exploding fails, the region adds nothing and is not counted as skipped; each
                // exploded piece is disposed after its edges are taken.
                try { reg.Explode(exploded); } catch (ZwSoft.ZwCAD.Runtime.Exception) { return; }
                foreach (DBObject d in exploded)
                {
                    if (d is Entity ce) AddEntity(ce, xf, transformed, src, depth + 1);
                    d.Dispose();
                }
                return;
            }
            var c = e as Curve;
            if (c == null) return;

            // Arc3 rebuilds an arc from three mapped points, which only stays correct under
            // uniform scale; other transforms (for example X scaled by 2 and Y by 1) bend circles
            // into ellipses, so a transformed copy is sampled instead.
            if (transformed && !xf.IsUniscaledOrtho()) // non-uniform scale → แปลงสำเนาแล้ว sample
            {
                Curve tc = null;
                try { tc = c.GetTransformedCopy(xf) as Curve; } catch (ZwSoft.ZwCAD.Runtime.Exception) { }
                if (tc != null) { Sample(tc, Matrix3d.Identity, src); tc.Dispose(); }
                return;
            }
            // Top-level entities always use identity; entities reached through a block or region
            // use the composed transform.
            AddCurve(c, transformed ? xf : Matrix3d.Identity, src);
        }

        private static Vec2 P(Point3d p, Matrix3d m) { var t = p.TransformBy(m); return new Vec2(t.X, t.Y); }

        private void Line(Point3d a, Point3d b, Matrix3d m, int src) => Emit(new Seg(P(a, m), P(b, m), 0, src));
        private void Arc3(Point3d a, Point3d mid, Point3d b, Matrix3d m, int src)
        {
            var pa = P(a, m); var pm = P(mid, m); var pb = P(b, m);
            // The bulge is derived after the three points are mapped, so it follows any rotation,
            // uniform scale or mirroring in the matrix.
            double bu = Seg.BulgeFrom3(pa, pm, pb);
            Emit(new Seg(pa, pb, bu, src));
        }

        // ---------------- xclip ----------------
        private readonly List<ClipRegion> clips = new List<ClipRegion>();
        /// <summary>
        /// Two buffers are swapped for each clip layer and reused across calls, so clipping
        /// allocates no lists per segment.
        /// </summary>
        private readonly List<Seg> clipA = new List<Seg>(), clipB = new List<Seg>();
        private void Emit(Seg s)   // ทุก seg ผ่านที่นี่ → ถูกตัดด้วย clip ทุกชั้นที่ active
        {
            if (clips.Count == 0) { Segs.Add(s); return; }
            clipA.Clear(); clipA.Add(s);
            // Clips run from the outermost insert to the innermost; the pieces that survive one
            // clip are the input to the next.
            foreach (var c in clips)
            {
                clipB.Clear();
                foreach (var x in clipA) c.Clip(x, clipB);
                clipA.Clear(); clipA.AddRange(clipB);
                if (clipA.Count == 0) return;
            }
            Segs.AddRange(clipA);
        }

        /// <summary>ขอบ xclip เป็น polygon ใน WCS: parent · BlockTransform · OriginalInverseBlockTransform · ClipSpaceToWCS</summary>
        private ClipRegion XclipOf(BlockReference br, Matrix3d parent)
        {
            try
            {
                var xd = br.ExtensionDictionary; if (xd.IsNull) return null;
                var dict = tr.GetObject(br.ExtensionDictionary, OpenMode.ForRead, false, true) as DBDictionary;
                if (dict == null || !dict.Contains("ACAD_FILTER")) return null;
                var filt = tr.GetObject(dict.GetAt("ACAD_FILTER"), OpenMode.ForRead, false, true) as DBDictionary;
                if (filt == null || !filt.Contains("SPATIAL")) return null;
                var sf = tr.GetObject(filt.GetAt("SPATIAL"), OpenMode.ForRead, false, true) as SpatialFilter;
                if (sf == null) return null;
                var def = sf.Definition; if (!def.Enabled) return null;
                var pts = def.GetPoints();
                if (pts == null || pts.Count < 2) return null;
                var X = parent * br.BlockTransform * sf.OriginalInverseBlockTransform * sf.ClipSpaceToWorldCoordinateSystemTransform;
                // 2 จุด = สี่เหลี่ยมแนวแกนใน clip space
                var pg = new List<Point2d>();
                if (pts.Count == 2)
                {
                    // The two stored points are opposite corners; the four corners are added in
                    // turn around the rectangle, so the polygon does not cross itself.
                    pg.Add(pts[0]); pg.Add(new Point2d(pts[1].X, pts[0].Y)); pg.Add(pts[1]); pg.Add(new Point2d(pts[0].X, pts[1].Y));
                }
                else for (int i = 0; i < pts.Count; i++) pg.Add(pts[i]);
                var world = new List<Vec2>();
                foreach (var p in pg)
                {
                    // Clip points are lifted to the filter's elevation before the transform chain
                    // maps them into world coordinates.
                    var q = new Point3d(p.X, p.Y, def.Elevation).TransformBy(X);
                    world.Add(new Vec2(q.X, q.Y));
                }
                // inverted clip อ่านผ่าน reflection (ถ้ามี property)
                bool inv = false;
                // If the property is missing or reading it throws, the clip is treated as not
                // inverted.
                try { var pi = sf.GetType().GetProperty("Inverted"); inv = pi != null && (bool)pi.GetValue(sf, null); } catch { }
                var cr = new ClipRegion(world, inv);
                // Any failure while reading the filter also yields null, so the block is then
                // added unclipped rather than dropped.
                return cr.IsValid ? cr : null;
            }
            catch { return null; }
        }

        private void AddCurve(Curve cv, Matrix3d m, int src)
        {
            // A runtime exception partway through a curve counts as one skip; segments already
            // emitted for that curve are kept.
            try
            {
                switch (cv)
                {
                    case Line l:
                        Line(l.StartPoint, l.EndPoint, m, src); break;
                    case Arc a:
                        // The point at the average of start and end parameter lies on the arc
                        // between its ends, which fixes its bulge direction.
                        Arc3(a.StartPoint, a.GetPointAtParameter(0.5 * (a.StartParam + a.EndParam)), a.EndPoint, m, src); break;
                    case Circle ci: // วงกลม → 2 ครึ่งวง
                        {
                            // Example: parameters 0 to 2π give dt = π/2, so one half runs 0 to π
                            // through π/2 and the other runs π back to 0 through 3π/2.
                            double t0 = ci.StartParam, dt = (ci.EndParam - ci.StartParam) / 4.0;
                            Arc3(ci.GetPointAtParameter(t0), ci.GetPointAtParameter(t0 + dt), ci.GetPointAtParameter(t0 + 2 * dt), m, src);
                            Arc3(ci.GetPointAtParameter(t0 + 2 * dt), ci.GetPointAtParameter(t0 + 3 * dt), ci.GetPointAtParameter(t0), m, src);
                            break;
                        }
                    case Poly poly:
                        {
                            // Example: 4 vertices give 3 segments when open and 4 when closed; the
                            // modulo sends the last closed segment back to vertex 0.
                            int n = poly.Closed ? poly.NumberOfVertices : poly.NumberOfVertices - 1;
                            for (int i = 0; i < n; i++)
                            {
                                var p0 = poly.GetPoint3dAt(i);
                                var p1 = poly.GetPoint3dAt((i + 1) % poly.NumberOfVertices);
                                if (p0.IsEqualTo(p1)) continue; // ข้าม segment ความยาวศูนย์
                                if (poly.GetBulgeAt(i) == 0) Line(p0, p1, m, src);
                                else Arc3(p0, poly.GetPointAtParameter(i + 0.5), p1, m, src);
                            }
                            break;
                        }
                    // Polyline2d and Polyline3d that are not simple fail their guard and fall
                    // through to default, where they are split into chords.
                    case Polyline2d p2 when p2.PolyType == Poly2dType.SimplePoly:
                        // param = vertex index; โค้งหรือตรงตัดสินจากจุดกลาง segment
                        { for (int i = (int)Math.Round(p2.EndParam - p2.StartParam), k = 0; k < i; k++)
                        {
                            var p0 = p2.GetPointAtParameter(p2.StartParam + k);
                            var p1 = p2.GetPointAtParameter(p2.StartParam + k + 1);
                            if (!p0.IsEqualTo(p1))
                            {
                                var pm = p2.GetPointAtParameter(p2.StartParam + k + 0.5);
                                var chord = new Point3d(0.5 * (p0.X + p1.X), 0.5 * (p0.Y + p1.Y), 0.5 * (p0.Z + p1.Z));
                                // Example: for a chord of length 10, a midpoint within 1e-8 of the
                                // chord's middle counts as straight; chords shorter than 1 use a
                                // fixed 1e-9.
                                if (pm.DistanceTo(chord) <= 1e-9 * Math.Max(1.0, p0.DistanceTo(p1))) Line(p0, p1, m, src);
                                else Arc3(p0, pm, p1, m, src);
                            }
                        } break; }
                    case Polyline3d p3 when p3.PolyType == Poly3dType.SimplePoly:
                    { for (int i = (int)Math.Round(p3.EndParam - p3.StartParam), k = 0; k < i; k++) Line(p3.GetPointAtParameter(p3.StartParam + k), p3.GetPointAtParameter(p3.StartParam + k + 1), m, src); break; }
                    case Xline _: case Ray _: // เส้นไม่จำกัดความยาว → ไม่นำมาใช้
                        break;
                    // Any other curve type, such as a spline or ellipse, is split into straight
                    // chords.
                    default: Sample(cv, m, src); break;
                }
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception) { Skipped++; }
        }

        /// <summary>แปลงเส้นโค้งเป็นเส้นตรงต่อกัน 64–4096 ช่วง ตาม CurveTolerance</summary>
        private void Sample(Curve cv, Matrix3d m, int src)
        {
            double L; try { L = cv.GetDistanceAtParameter(cv.EndParam); } catch { Skipped++; return; }
            if (L <= 0) return;
            double tol = opt.CurveTolerance > 0 ? opt.CurveTolerance : 1e-6 * L;
            // Uses the chord-sag relation with the radius of a circle as long as the curve.
            // Example: L = 100 and default tol 1e-4 give radius ≈ 15.92, chord ≈ 0.1128, and so
            // 887 pieces, which lies inside the 64 to 4096 range.
            double segL = Math.Sqrt(8 * tol * Math.Max(L / (2 * Math.PI), tol));
            int n = Math.Max(64, Math.Min(4096, (int)Math.Ceiling(L / segL)));
            Point3d prev = cv.GetPointAtDist(0);
            for (int i = 1; i <= n; i++)
            {
                // The last point is taken as the exact end point, so rounding in the length steps
                // cannot leave a gap at the curve's end.
                var p = i == n ? cv.EndPoint : cv.GetPointAtDist(L * i / n);
                if (!p.IsEqualTo(prev)) Line(prev, p, m, src);
                prev = p;
            }
            // Closes a closed curve whose last sampled point does not already coincide with its
            // start.
            if (cv.Closed && !prev.IsEqualTo(cv.StartPoint)) Line(prev, cv.StartPoint, m, src);
        }
    }
}
