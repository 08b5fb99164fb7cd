// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Region.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A planar area bounded by closed loops of straight and circular pieces: outer loops run
    /// counter-clockwise, holes clockwise, so the signed areas add up to the region's area.
    /// </summary>
    public partial class Region : Entity
    {
        private List<List<Pc>> loops = new List<List<Pc>>();
        public Region() { }
        internal override string DxfName => "REGION";
        internal override double PlaneZ => loops.Count > 0 ? loops[0][0].Az : 0;
        public override object Clone() { var c = (Region)base.Clone(); c.loops = loops.Select(l => new List<Pc>(l)).ToList(); return c; }
        private IEnumerable<Pc> All => loops.SelectMany(l => l);
        internal override List<Pc> EdgePieces() => All.ToList();
        public override Extents3d? Bounds => Cg.Bounds(All);

        private static List<Pc> Reverse(List<Pc> l) { var r = l.Select(p => p.Rev()).ToList(); r.Reverse(); return r; }

        /// <summary>The centroid in the given axes (loops flattened, arcs in short chords).</summary>
        public RegionAreaProperties AreaProperties(ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis)
        {
            double a = 0, cx = 0, cy = 0;
            foreach (var p in All)
            {
                int n = p.IsArc ? Math.Max(2, (int)Math.Ceiling(Math.Abs(p.Sw) / (Math.PI / 90))) : 1;
                for (int k = 0; k < n; k++)
                {
                    var s = p.Pt((double)k / n); var e = p.Pt((double)(k + 1) / n);
                    double cr = s.X * e.Y - e.X * s.Y;
                    a += cr / 2; cx += (s.X + e.X) * cr / 6; cy += (s.Y + e.Y) * cr / 6;
                }
            }
            if (a == 0) throw Cg.Err(ErrorStatus.DegenerateGeometry);
            var d = new Vector3d(cx / a - origin.X, cy / a - origin.Y, PlaneZ - origin.Z);
            return new RegionAreaProperties(new Point2d(Cg.Dot(d, xAxis) / Cg.Dot(xAxis, xAxis), Cg.Dot(d, yAxis) / Cg.Dot(yAxis, yAxis)));
        }

        /// <summary>
        /// Unites, subtracts or intersects the other region into this one; the other is left empty.
        /// Both boundaries are cut where they cross, and each part is kept or dropped by where its
        /// middle lies in the other region (shared edges by their directions).
        /// </summary>
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            if (otherRegion == null || ReferenceEquals(otherRegion, this)) throw Cg.Err(ErrorStatus.InvalidInput);
            var A = All.ToList(); var B = otherRegion.All.ToList();
            Changing(); otherRegion.Changing();
            otherRegion.loops = new List<List<Pc>>();
            if (A.Count == 0 || B.Count == 0)
            {
                if (operation == BooleanOperationType.BoolIntersect) loops = new List<List<Pc>>();
                else if (A.Count == 0 && operation == BooleanOperationType.BoolUnite) loops = B.Count == 0 ? loops : Cg.Loops(B, 1e3 * Cg.Tol(B), true);
                return;
            }
            double tol = 1e3 * Cg.Tol(A.Concat(B));
            var keep = new List<Pc>();
            foreach (var (s, pos) in Classify(Cut(A, B, tol), B, tol))
            {
                bool k = operation == BooleanOperationType.BoolUnite ? pos == 0 || pos == 2
                       : operation == BooleanOperationType.BoolIntersect ? pos == 1 || pos == 2
                       : pos == 0 || pos == 3;
                if (k) keep.Add(s);
            }
            foreach (var (s, pos) in Classify(Cut(B, A, tol), A, tol))
            {
                if (operation == BooleanOperationType.BoolUnite && pos == 0) keep.Add(s);
                else if (operation == BooleanOperationType.BoolIntersect && pos == 1) keep.Add(s);
                else if (operation == BooleanOperationType.BoolSubtract && pos == 1) keep.Add(s.Rev());
            }
            loops = Cg.Loops(keep, tol, true).Where(l => Math.Abs(Cg.Area(l)) > tol * tol).ToList();
        }

        /// <summary>The pieces of a, cut where the pieces of b cross them or end on them.</summary>
        private static List<Pc> Cut(List<Pc> a, List<Pc> b, double tol)
        {
            var res = new List<Pc>();
            foreach (var p in a)
            {
                var fs = new List<double>();
                foreach (var q in b)
                {
                    fs.AddRange(Cg.Cross(p, false, false, q, false, false, tol).Select(x => x.fa));
                    foreach (var e in new[] { q.A, q.B })
                    {
                        double f = p.Closest(new Point3d(e.X, e.Y, p.Az), false, false, out double d);
                        if (d <= tol) fs.Add(f);
                    }
                }
                double last = 0, fe = tol / Math.Max(p.Len, 1e-300);
                foreach (double f in fs.Where(x => x > fe && x < 1 - fe).OrderBy(x => x))
                    if (f - last > fe) { res.Add(p.Sub(last, f)); last = f; }
                res.Add(last == 0 ? p : p.Sub(last, 1));
            }
            return res;
        }

        /// <summary>Each piece with where it lies: 0 outside, 1 inside, 2 on a boundary running the same way, 3 the other way.</summary>
        private static IEnumerable<(Pc, int)> Classify(List<Pc> ps, List<Pc> other, double tol)
        {
            foreach (var s in ps)
            {
                var m = s.Pt(0.5);
                double d = Cg.Near(other, m.X, m.Y, out double tx, out double ty);
                if (d <= tol)
                {
                    var t = s.Tan(0.5);
                    yield return (s, t.X * tx + t.Y * ty > 0 ? 2 : 3);
                }
                else yield return (s, Cg.Winding(other, m.X, m.Y) != 0 ? 1 : 0);
            }
        }

        public double Area => Math.Abs(loops.Sum(Cg.Area));
        public Vector3d Normal => new Vector3d(0, 0, 1);

        /// <summary>One region per closed curve and per chain of curves joined end to end into a loop.</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var closed = new List<List<Pc>>(); var open = new List<Pc>();
            int n = 0;
            foreach (DBObject o in curveSegments)
            {
                var c = o as Curve;
                if (c == null) throw Cg.Err(ErrorStatus.InvalidInput);
                // pieces remember their curve's place in P0, so the regions come out in input order
                var ps = c.Pcs.Where(p => p.Len > 0).Select(p => { p.P0 = p.P1 = n; return p; }).ToList();
                n++;
                if (ps.Count == 0) continue;
                if (c.Closed || Cg.Same(ps[0].A, ps[ps.Count - 1].B, 1e3 * Cg.Tol(ps))) closed.Add(ps);
                else open.AddRange(ps);
            }
            if (open.Count > 0) closed.AddRange(Cg.Loops(open, 1e3 * Cg.Tol(open)));
            var res = new DBObjectCollection();
            foreach (var l in closed.OrderBy(l => l.Min(p => p.P0)))
            {
                double a = Cg.Area(l);
                if (Math.Abs(a) <= 1e6 * Cg.Tol(l) * Cg.Tol(l)) continue;
                res.Add(new Region { loops = new List<List<Pc>> { a > 0 ? l : Reverse(l) } });
            }
            return res;
        }

        public override void TransformBy(Matrix3d transform)
        {
            bool keep = Cg.Keeps(transform);
            Changing();
            loops = loops.Select(l => { var x = l.Select(p => p.Xf(transform)).ToList(); return keep ? x : Reverse(x); }).ToList();
        }

        /// <summary>A region of several separate faces breaks into one region per face, a single face into its boundary curves.</summary>
        internal override void ExplodeTo(DBObjectCollection entitySet)
        {
            var outer = loops.Where(l => Cg.Area(l) > 0).ToList();
            if (outer.Count > 1)
            {
                var faces = outer.Select(l => new List<List<Pc>> { l }).ToList();
                foreach (var h in loops.Where(l => Cg.Area(l) <= 0))
                {
                    var m = h[0].Pt(0.5);
                    var owner = faces.Where(f => Cg.Winding(f[0], m.X, m.Y) != 0).OrderBy(f => Cg.Area(f[0])).FirstOrDefault();
                    (owner ?? faces[0]).Add(h);
                }
                foreach (var f in faces) entitySet.Add(new Region { loops = f });
                return;
            }
            foreach (var p in All)
            {
                if (!p.IsArc) entitySet.Add(new Line(p.A, p.B));
                else if (Math.Abs(p.Sw) >= Cg.TwoPi - 1e-9) entitySet.Add(new Circle(new Point3d(p.Cx, p.Cy, p.Az), new Vector3d(0, 0, 1), p.R));
                else
                {
                    double s = p.Sw > 0 ? p.A0 : p.A0 + p.Sw;
                    entitySet.Add(new Arc(new Point3d(p.Cx, p.Cy, p.Az), p.R, s, s + Math.Abs(p.Sw)));
                }
            }
        }
    }
}
