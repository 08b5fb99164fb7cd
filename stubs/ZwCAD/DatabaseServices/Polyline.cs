// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A lightweight polyline in the XY plane at its elevation: vertices with bulges (the bulge of
    /// vertex i bends the segment from i to i + 1, tan of a quarter of its included angle, positive
    /// counter-clockwise). Parameters are vertex indices; Closed adds the segment back to vertex 0.
    /// </summary>
    public partial class Polyline : Curve
    {
        /// <summary>
        /// Stores vertices as value structs (x, y, bulge, start and end width) at one elevation,
        /// and rebuilds its pieces from them, one per segment. Every editing member calls Changing
        /// first, then writes a changed copy of the struct back into the list. Vertex positions are
        /// read as world X and Y.
        /// </summary>
        private struct V { public double X, Y, B, S, E; }
        private List<V> vs = new List<V>();
        private bool closed;
        private double elevation, width;
        private Vector3d normal = new Vector3d(0, 0, 1);

        public Polyline() { }
        public Polyline(int vertices) { vs = new List<V>(vertices); }
        internal override string DxfName => "LWPOLYLINE";
        internal override double PlaneZ => elevation;
        internal override Vector3d PlaneNormal => normal;
        public override object Clone() { var c = (Polyline)base.Clone(); c.vs = new List<V>(vs); return c; }

        private int Segs => vs.Count < 2 ? 0 : closed ? vs.Count : vs.Count - 1;
        private Pc Seg(int i) { var a = vs[i]; var b = vs[(i + 1) % vs.Count]; return Pc.FromBulge(a.X, a.Y, b.X, b.Y, elevation, a.B, i, i + 1); }
        internal override List<Pc> Build()
        {
            if (vs.Count == 1) return new List<Pc> { Pc.Line(vs[0].X, vs[0].Y, elevation, vs[0].X, vs[0].Y, elevation, 0, 0) };
            var ps = new List<Pc>();
            for (int i = 0; i < Segs; i++) ps.Add(Seg(i));
            return ps;
        }
        private void Check(int i, int count) { if (i < 0 || i >= count) throw Cg.Err(ErrorStatus.InvalidIndex); }

        public double GetBulgeAt(int index) { Check(index, vs.Count); return vs[index].B; }
        public double GetStartWidthAt(int index) { Check(index, vs.Count); return vs[index].S; }
        public double GetEndWidthAt(int index) { Check(index, vs.Count); return vs[index].E; }
        public LineSegment3d GetLineSegmentAt(int value)
        {
            Check(value, Segs);
            var a = vs[value]; var b = vs[(value + 1) % vs.Count];
            return new LineSegment3d(new Point3d(a.X, a.Y, elevation), new Point3d(b.X, b.Y, elevation));
        }
        public Point2d GetPoint2dAt(int value) { Check(value, vs.Count); return new Point2d(vs[value].X, vs[value].Y); }
        public Point3d GetPoint3dAt(int value) { Check(value, vs.Count); return new Point3d(vs[value].X, vs[value].Y, elevation); }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            Check(index, vs.Count + 1);
            Changing();
            vs.Insert(index, new V { X = pt.X, Y = pt.Y, B = bulge, S = startWidth, E = endWidth });
        }
        /// <summary>Takes the vertices, bulges, closure and elevation of a simple 2D polyline.</summary>
        public void ConvertFrom(Entity entity, bool transferId)
        {
            // This stub throws when asked to transfer the id, unlike ZwCAD, where true makes the
            // new polyline take the old one's place in the drawing.
            if (transferId) throw new NotImplementedException();
            var p2 = entity as Polyline2d;
            if (p2 == null) throw Cg.Err(ErrorStatus.InvalidInput);
            Changing();
            // Only position and bulge are copied, so every vertex width comes out as zero here,
            // unlike ZwCAD, which keeps the old polyline's widths.
            vs = p2.Vertices.Select(v => new V { X = v.Position.X, Y = v.Position.Y, B = v.Bulge }).ToList();
            closed = p2.Closed;
            elevation = vs.Count > 0 ? p2.Vertices[0].Position.Z : 0;
        }
        public void RemoveVertexAt(int index) { Check(index, vs.Count); Changing(); vs.RemoveAt(index); }
        public void SetBulgeAt(int index, double bulge) { Check(index, vs.Count); Changing(); var v = vs[index]; v.B = bulge; vs[index] = v; }
        public void SetPointAt(int index, Point2d pt) { Check(index, vs.Count); Changing(); var v = vs[index]; v.X = pt.X; v.Y = pt.Y; vs[index] = v; }
        public double ConstantWidth
        {
            get => width;
            set { Changing(); width = value; for (int i = 0; i < vs.Count; i++) { var v = vs[i]; v.S = v.E = value; vs[i] = v; } }
        }
        public double Elevation { get => elevation; set { Changing(); elevation = value; } }
        public double Length => Pcs.Sum(p => p.Len);
        public int NumberOfVertices => vs.Count;
        /// <summary>
        /// The normal is only stored: segments, bounds and transforms still use the world XY plane,
        /// whereas in ZwCAD the vertices lie in the plane this normal sets.
        /// </summary>
        public Vector3d Normal { get => normal; set { Changing(); normal = value; } }
        public override bool Closed { get => closed; set { Changing(); closed = value; } }

        internal override void SetStart(Point3d p) => SetPointAt(0, new Point2d(p.X, p.Y));
        internal override void SetEnd(Point3d p) => SetPointAt(closed ? 0 : vs.Count - 1, new Point2d(p.X, p.Y));

        public override void TransformBy(Matrix3d transform)
        {
            bool similar = Cg.Similar(transform);
            if (!similar && vs.Any(v => v.B != 0)) throw Cg.Err(ErrorStatus.CannotScaleNonUniformly);
            bool keep = Cg.Keeps(transform);
            double k = Cg.Len(Cg.Sub(new Point3d(1, 0, 0).TransformBy(transform), new Point3d(0, 0, 0).TransformBy(transform)));
            Changing();
            // Only positions, widths and bulge signs change and the normal stays as it was, so a
            // rotation out of the XY plane keeps only the first vertex's new Z as the elevation,
            // while ZwCAD turns the normal with the polyline.
            for (int i = 0; i < vs.Count; i++)
            {
                var v = vs[i]; var p = new Point3d(v.X, v.Y, elevation).TransformBy(transform);
                if (i == 0) elevation = p.Z;
                v.X = p.X; v.Y = p.Y; v.S *= k; v.E *= k;
                if (!keep) v.B = -v.B;
                vs[i] = v;
            }
            width *= k;
        }

        public override void ReverseCurve()
        {
            int n = vs.Count;
            if (n < 2) return;
            Changing();
            var r = new List<V>(n);
            for (int k = 0; k < n; k++)
            {
                var v = vs[n - 1 - k]; var s = vs[((n - 2 - k) % n + n) % n];
                r.Add(new V { X = v.X, Y = v.Y, B = closed || k < n - 1 ? -s.B : 0, S = s.E, E = s.S });
            }
            vs = r;
        }

        /// <summary>The vertices from parameter t0 to t1, running on past the end of a closed polyline.</summary>
        internal override Curve SubCurve(double t0, double t1)
        {
            var pl = new Polyline { elevation = elevation, normal = normal };
            double Snap(double t) => Math.Abs(t - Math.Round(t)) < 1e-9 ? Math.Round(t) : t;
            double t = Snap(t0); t1 = Snap(t1);
            Pc last = default;
            while (t < t1)
            {
                double fl = Math.Floor(t), end = Math.Min(fl + 1, t1);
                last = Seg((int)fl % vs.Count).Sub(t - fl, end - fl);
                pl.vs.Add(new V { X = last.Ax, Y = last.Ay, B = last.Bulge });
                t = end;
            }
            if (pl.vs.Count == 0) { var p = GetPointAtParameter(t0); pl.vs.Add(new V { X = p.X, Y = p.Y }); }
            else pl.vs.Add(new V { X = last.Bx, Y = last.By });
            return pl;
        }

        internal override void ExtendTo(bool start, Point3d p)
        {
            if (Segs == 0) throw Cg.Err(ErrorStatus.InvalidInput);
            int i = start ? 0 : Segs - 1;
            var s = Seg(i);
            Changing();
            if (s.IsArc)
            {
                double a = Math.Atan2(p.Y - s.Cy, p.X - s.Cx);
                double sw = start ? s.Sw > 0 ? Cg.Norm(s.A0 + s.Sw - a) : -Cg.Norm(a - s.A0 - s.Sw)
                                  : s.Sw > 0 ? Cg.Norm(a - s.A0) : -Cg.Norm(s.A0 - a);
                var b = vs[i]; b.B = Math.Tan(sw / 4); vs[i] = b;
            }
            int j = start ? 0 : i + 1;
            var v = vs[j]; v.X = p.X; v.Y = p.Y; vs[j] = v;
        }

        /// <summary>
        /// Offset to the right of the direction (outwards on a counter-clockwise polyline) for a
        /// positive distance: lines move sideways, arcs change radius, neighbours meet where their
        /// lines or circles cross, else a round corner about the old vertex joins them.
        /// </summary>
        internal override DBObjectCollection Offset(double d)
        {
            var src = Pcs.Where(p => p.Len > 0).ToList();
            if (src.Count == 0) throw Cg.Err(ErrorStatus.DegenerateGeometry);
            var off = new List<Pc>(); var orig = new List<Pc>();
            foreach (var p in src)
            {
                orig.Add(p);
                if (!p.IsArc)
                {
                    double l = Math.Sqrt(Cg.D2(p.Ax, p.Ay, p.Bx, p.By)), ox = d * (p.By - p.Ay) / l, oy = -d * (p.Bx - p.Ax) / l;
                    off.Add(Pc.Line(p.Ax + ox, p.Ay + oy, elevation, p.Bx + ox, p.By + oy, elevation, 0, 1));
                }
                else
                {
                    double r = p.R + (p.Sw > 0 ? d : -d);
                    if (r <= 1e-12) { orig.RemoveAt(orig.Count - 1); continue; }
                    off.Add(Pc.Circ(p.Cx, p.Cy, elevation, r, p.A0, p.Sw, 0, 1));
                }
            }
            if (off.Count == 0) return new DBObjectCollection();
            double tol = Cg.Tol(off);
            int m = off.Count;
            var corner = new Pc?[m];
            for (int j = 0; j < (closed ? m : m - 1); j++)
            {
                var cur = off[j]; var nxt = off[(j + 1) % m];
                if (Cg.D2(cur.Bx, cur.By, nxt.Ax, nxt.Ay) <= tol * tol) continue;
                double ox = orig[j].Bx, oy = orig[j].By;
                var hits = Cg.Cross(cur, true, true, nxt, true, true, tol);
                if (hits.Count > 0)
                {
                    var q = hits.Select(h => cur.Pt(h.fa)).OrderBy(x => Cg.D2(x.X, x.Y, ox, oy)).First();
                    off[j] = Trim(cur, q, false); off[(j + 1) % m] = Trim(off[(j + 1) % m], q, true);
                }
                else
                {
                    double a0 = Math.Atan2(cur.By - oy, cur.Bx - ox), sw = Cg.Norm(Math.Atan2(nxt.Ay - oy, nxt.Ax - ox) - a0);
                    if (sw > Math.PI + 1e-12 || (Math.Abs(sw - Math.PI) <= 1e-12 && d < 0)) sw -= Cg.TwoPi;
                    var arc = Pc.Circ(ox, oy, elevation, Math.Abs(d), a0, sw, 0, 1);
                    arc.Ax = cur.Bx; arc.Ay = cur.By; arc.Bx = nxt.Ax; arc.By = nxt.Ay;
                    corner[j] = arc;
                }
            }
            var res = new List<Pc>();
            for (int j = 0; j < m; j++) { res.Add(off[j]); if (corner[j].HasValue) res.Add(corner[j].Value); }
            var pl = new Polyline { elevation = elevation, normal = normal, closed = closed };
            foreach (var p in res) pl.vs.Add(new V { X = p.Ax, Y = p.Ay, B = p.Bulge });
            if (!closed) { var e = res[res.Count - 1]; pl.vs.Add(new V { X = e.Bx, Y = e.By }); }
            return new DBObjectCollection { pl };
        }

        /// <summary>The piece with its start (or end) moved to a point on its line or circle.</summary>
        private static Pc Trim(Pc p, Point3d q, bool start)
        {
            if (p.IsArc)
            {
                double a = Math.Atan2(q.Y - p.Cy, q.X - p.Cx), end = p.A0 + p.Sw;
                if (start) { double sw = p.Sw > 0 ? Cg.Norm(end - a) : -Cg.Norm(a - end); if (Math.Abs(sw) > Cg.TwoPi - 1e-9) sw = 0; p.A0 = a; p.Sw = sw; }
                else { double sw = p.Sw > 0 ? Cg.Norm(a - p.A0) : -Cg.Norm(p.A0 - a); if (Math.Abs(sw) > Cg.TwoPi - 1e-9) sw = 0; p.Sw = sw; }
            }
            if (start) { p.Ax = q.X; p.Ay = q.Y; } else { p.Bx = q.X; p.By = q.Y; }
            return p;
        }

        internal override void ExplodeTo(DBObjectCollection entitySet)
        {
            foreach (var p in Pcs.Where(x => x.Len > 0))
            {
                if (!p.IsArc) entitySet.Add(new Line(p.A, p.B));
                else
                {
                    double s = p.Sw > 0 ? p.A0 : p.A0 + p.Sw;
                    entitySet.Add(new Arc(new Point3d(p.Cx, p.Cy, elevation), new Vector3d(0, 0, 1), p.R, s, s + Math.Abs(p.Sw)));
                }
            }
        }

        /// <summary>Vertices (x, y, bulge) of a curve that can join a polyline, and its end point.</summary>
        internal static List<(double x, double y, double b)> Chain(Entity e)
        {
            var c = e as Curve;
            if (c == null || (c.Closed && !(c is Polyline)) || e is Circle) return null;
            if (c is Polyline p) return p.closed ? null : p.vs.Select(v => (v.X, v.Y, v.B)).ToList();
            if (!(c is Line) && !(c is Arc)) return null;
            var ps = c.Pcs;
            return new List<(double, double, double)> { (ps[0].Ax, ps[0].Ay, ps[0].Bulge), (ps[0].Bx, ps[0].By, 0) };
        }

        /// <summary>A line, arc or open polyline meeting this polyline's end or start is added there; a loop closes it.</summary>
        internal override bool TryJoin(Entity other)
        {
            if (closed) return false;
            var ch = Chain(other);
            if (ch == null || ch.Count < 2) return false;
            if (vs.Count == 0) { Changing(); vs = ch.Select(x => new V { X = x.x, Y = x.y, B = x.b }).ToList(); return true; }
            double tol = 1e3 * Cg.Tol(Pcs.Concat(((Curve)other).Pcs));
            bool Meet(V v, (double x, double y, double b) w) => Math.Sqrt(Cg.D2(v.X, v.Y, w.x, w.y)) <= tol;
            var rev = new List<(double x, double y, double b)>();
            for (int k = ch.Count - 1; k >= 0; k--) rev.Add((ch[k].x, ch[k].y, k > 0 ? -ch[k - 1].b : 0));
            var first = vs[0]; var last = vs[vs.Count - 1];
            List<(double x, double y, double b)> add; bool atEnd;
            if (Meet(last, ch[0])) { add = ch; atEnd = true; }
            else if (Meet(last, ch[ch.Count - 1])) { add = rev; atEnd = true; }
            else if (Meet(first, ch[ch.Count - 1])) { add = ch; atEnd = false; }
            else if (Meet(first, ch[0])) { add = rev; atEnd = false; }
            else return false;
            Changing();
            var nv = add.Select(x => new V { X = x.x, Y = x.y, B = x.b }).ToList();
            if (atEnd) { var l = vs[vs.Count - 1]; l.B = nv[0].B; vs[vs.Count - 1] = l; vs.AddRange(nv.Skip(1)); }
            else { nv.RemoveAt(nv.Count - 1); vs.InsertRange(0, nv); }
            if (vs.Count > 2 && Math.Sqrt(Cg.D2(vs[0].X, vs[0].Y, vs[vs.Count - 1].X, vs[vs.Count - 1].Y)) <= tol)
            { vs.RemoveAt(vs.Count - 1); closed = true; }
            return true;
        }
    }
}
