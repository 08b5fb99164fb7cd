// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Hatch.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A hatch: its pattern and its boundary loops, each kept as closed bulge vertices.</summary>
    public partial class Hatch : Entity
    {
        /// <summary>
        /// Keeps each loop as closed (x, y, bulge) vertices at one elevation, which the first loop
        /// added sets. AppendLoop turns boundary curves or vertex lists into that form, and the
        /// pieces, bounds, area and checks are all rebuilt from it through Cg.
        /// </summary>
        private List<(HatchLoopTypes type, List<(double x, double y, double b)> v)> loops = new List<(HatchLoopTypes, List<(double, double, double)>)>();
        private HatchPatternType patType;
        private string patName = "";
        private bool associative;
        private double angle, scale = 1, space = 1, elevation;
        public Hatch() { }
        internal override string DxfName => "HATCH";
        internal override double PlaneZ => elevation;
        public override object Clone() { var c = (Hatch)base.Clone(); c.loops = loops.Select(l => (l.type, new List<(double, double, double)>(l.v))).ToList(); return c; }
        private List<Pc> Loop(int i) => Cg.FromBulges(loops[i].v, elevation, true);
        internal override List<Pc> EdgePieces() => Enumerable.Range(0, loops.Count).SelectMany(Loop).ToList();
        public override Extents3d? Bounds => Cg.Bounds(EdgePieces());

        public HatchLoop GetLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= loops.Count) throw Cg.Err(ErrorStatus.InvalidIndex);
            return new HatchLoop(loops[loopIndex].type, loops[loopIndex].v);
        }
        /// <summary>A loop made of the boundary curves (a closed curve, or curves joined end to end).</summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            var ps = new List<Pc>();
            foreach (ObjectId id in dbObjIds)
            {
                var c = id.GetObject(OpenMode.ForRead) as Curve;
                if (c == null) throw Cg.Err(ErrorStatus.InvalidInput);
                ps.AddRange(c.Pcs.Where(p => p.Len > 0));
            }
            if (ps.Count == 0) throw Cg.Err(ErrorStatus.InvalidInput);
            var l = ps.Count == 1 || Cg.Same(ps[0].A, ps[ps.Count - 1].B, 1e3 * Cg.Tol(ps)) ? ps : Cg.Loops(ps, 1e3 * Cg.Tol(ps)).FirstOrDefault();
            if (l == null) throw Cg.Err(ErrorStatus.InvalidInput);
            Add(loopType, Cg.ToBulges(l), l[0].Az);
        }
        /// <summary>A loop from vertices and their bulges; a last vertex repeating the first is dropped.</summary>
        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            var v = new List<(double, double, double)>();
            for (int i = 0; i < vertices.Count; i++) v.Add((vertices[i].X, vertices[i].Y, bulges != null && i < bulges.Count ? bulges[i] : 0));
            if (v.Count > 1 && v[0].Item1 == v[v.Count - 1].Item1 && v[0].Item2 == v[v.Count - 1].Item2) v.RemoveAt(v.Count - 1);
            Add(loopType, v, elevation);
        }
        private void Add(HatchLoopTypes type, List<(double, double, double)> v, double z)
        {
            if (v.Count < 2) throw Cg.Err(ErrorStatus.InvalidInput);
            Changing();
            if (loops.Count == 0) elevation = z;
            loops.Add((type, v));
        }
        /// <summary>Checks the loops: each must enclose an area.</summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            // The argument is ignored and no pattern lines are made. This stub only throws
            // InvalidInput when a loop encloses no area, unlike ZwCAD, which computes the hatch's
            // display lines here.
            if (loops.Count == 0) throw Cg.Err(ErrorStatus.InvalidInput);
            for (int i = 0; i < loops.Count; i++)
            {
                var l = Loop(i);
                if (Math.Abs(Cg.Area(l)) <= 1e6 * Cg.Tol(l) * Cg.Tol(l)) throw Cg.Err(ErrorStatus.InvalidInput);
            }
        }
        public void SetHatchPattern(HatchPatternType patType, string patName) { Changing(); this.patType = patType; this.patName = patName ?? ""; }
        public bool Associative { get => associative; set { Changing(); associative = value; } }
        /// <summary>The hatched area: loops nested an even number of times add, odd ones take away.</summary>
        public double Area
        {
            get
            {
                var ls = Enumerable.Range(0, loops.Count).Select(Loop).ToList();
                double a = 0;
                for (int i = 0; i < ls.Count; i++)
                {
                    var m = ls[i][0].Pt(0.5);
                    int depth = ls.Where((l, j) => j != i && Cg.Winding(l, m.X, m.Y) != 0).Count();
                    a += (depth % 2 == 0 ? 1 : -1) * Math.Abs(Cg.Area(ls[i]));
                }
                return a;
            }
        }
        public double PatternAngle { get => angle; set { Changing(); angle = value; } }
        public double PatternScale { get => scale; set { Changing(); scale = value; } }
        public double PatternSpace { get => space; set { Changing(); space = value; } }
        public HatchPatternType PatternType => patType;
        public int NumberOfLoops => loops.Count;
        public string PatternName => patName;

        public override void TransformBy(Matrix3d transform)
        {
            bool keep = Cg.Keeps(transform);
            Changing();
            var z = elevation;
            for (int i = 0; i < loops.Count; i++)
                loops[i] = (loops[i].type, loops[i].v.Select(p =>
                {
                    var q = new Point3d(p.x, p.y, z).TransformBy(transform);
                    elevation = q.Z;
                    return (q.X, q.Y, keep ? p.b : -p.b);
                }).ToList());
        }
    }
}
