// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Curve.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A curve is a chain of straight and circular pieces (see Pc), each covering a range of the
    /// curve's parameter; points, parameters, distances, closest points, splits, area, extents and
    /// intersections are worked out on that chain. Subclasses build it and make the new curves.
    /// </summary>
    public partial class Curve : Entity
    {
        private List<Pc> cache;

        protected internal Curve() { }

        /// <summary>The pieces of the curve, in order.</summary>
        internal virtual List<Pc> Build() { throw new NotImplementedException(); }
        /// <summary>False for curves whose geometry lives in other objects (2D/3D polyline vertices).</summary>
        internal virtual bool Cached => true;
        internal List<Pc> Pcs => Cached ? cache ?? (cache = Build()) : Build();
        internal override void Changing() { base.Changing(); cache = null; }
        internal override List<Pc> EdgePieces() => Pcs;
        internal override bool OpenEnds => !Closed;
        /// <summary>Point at fraction f of piece i; sampled curves evaluate themselves exactly.</summary>
        internal virtual Point3d Eval(int i, double f) => Pcs[i].Pt(f);
        /// <summary>How far a point may lie off the pieces and still count as on the curve.</summary>
        internal virtual double Slack => 0;
        /// <summary>The part of the curve between two parameters (t1 may pass EndParam on a closed curve).</summary>
        internal virtual Curve SubCurve(double t0, double t1) { throw new NotImplementedException(); }
        internal virtual void SetStart(Point3d p) { throw Cg.Err(ErrorStatus.NotApplicable); }
        internal virtual void SetEnd(Point3d p) { throw Cg.Err(ErrorStatus.NotApplicable); }
        internal virtual DBObjectCollection Offset(double d) { throw new NotImplementedException(); }
        internal virtual void ExtendTo(bool start, Point3d p) { throw new NotImplementedException(); }
        internal virtual Curve3d ToGe() { throw new NotImplementedException(); }

        public override Extents3d? Bounds => Cg.Bounds(Pcs);

        private List<Pc> Live()
        {
            var ps = Pcs;
            if (ps.Count == 0) throw Cg.Err(ErrorStatus.DegenerateGeometry);
            return ps;
        }

        private double Eps(List<Pc> ps) => 1e-9 * Math.Max(1, Math.Abs(ps[0].P0) + Math.Abs(ps[ps.Count - 1].P1));

        /// <summary>The piece holding a parameter and the fraction within it.</summary>
        private int Find(double t, out double f)
        {
            var ps = Live();
            double e = Eps(ps);
            if (t < ps[0].P0 - e || t > ps[ps.Count - 1].P1 + e) throw Cg.Err(ErrorStatus.InvalidInput);
            int i = 0;
            while (i < ps.Count - 1 && t > ps[i].P1) i++;
            var p = ps[i];
            f = p.P1 == p.P0 ? 0 : Math.Max(0, Math.Min(1, (t - p.P0) / (p.P1 - p.P0)));
            return i;
        }

        /// <summary>Closest piece and fraction; extend runs the open ends on.</summary>
        private int Nearest(Point3d p, bool extend, out double f, out double dist)
        {
            var ps = Live();
            int best = 0; f = 0; dist = double.MaxValue;
            bool ext = extend && OpenEnds;
            for (int i = 0; i < ps.Count; i++)
            {
                double fi = ps[i].Closest(p, ext && i == 0, ext && i == ps.Count - 1, out double d);
                if (d < dist) { dist = d; f = fi; best = i; }
            }
            return best;
        }

        private double Param(int i, double f) { var p = Pcs[i]; return p.P0 + f * (p.P1 - p.P0); }

        private double DistAt(int i, double f)
        {
            var ps = Pcs; double s = 0;
            for (int j = 0; j < i; j++) s += ps[j].Len;
            return s + f * ps[i].Len;
        }

        private List<double> SplitParams(IEnumerable<double> values)
        {
            var ps = Live(); double e = Eps(ps), s = StartParam, end = EndParam;
            var ts = new List<double>();
            foreach (double t in values.OrderBy(x => x))
            {
                if (t < s - e || t > end + e) throw Cg.Err(ErrorStatus.InvalidInput);
                if (Closed ? t >= end - e : (t <= s + e || t >= end - e)) continue;
                if (ts.Count == 0 || t - ts[ts.Count - 1] > e) ts.Add(t);
            }
            return ts;
        }

        private DBObjectCollection Split(List<double> ts)
        {
            var res = new DBObjectCollection();
            if (ts.Count == 0) { res.Add((DBObject)Clone()); return res; }
            if (Closed)
                for (int k = 0; k < ts.Count; k++)
                    res.Add(SubCurve(ts[k], k + 1 < ts.Count ? ts[k + 1] : ts[0] + EndParam - StartParam));
            else
            {
                var b = new List<double> { StartParam }; b.AddRange(ts); b.Add(EndParam);
                for (int k = 0; k + 1 < b.Count; k++) res.Add(SubCurve(b[k], b[k + 1]));
            }
            foreach (Entity c in res) c.SetPropertiesFrom(this);
            return res;
        }

        public Curve3d GetGeCurve() { return ToGe(); }
        public DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var res = Offset(offsetDist);
            foreach (Entity c in res) c.SetPropertiesFrom(this);
            return res;
        }
        public DBObjectCollection GetSplitCurves(DoubleCollection value)
        {
            var v = new List<double>();
            for (int i = 0; i < value.Count; i++) v.Add(value[i]);
            return Split(SplitParams(v));
        }
        public DBObjectCollection GetSplitCurves(Point3dCollection points)
        {
            var v = new List<double>();
            foreach (Point3d p in points) { int i = Nearest(p, false, out double f, out _); v.Add(Param(i, f)); }
            return Split(SplitParams(v));
        }
        public double GetDistanceAtParameter(double value) { int i = Find(value, out double f); return DistAt(i, f); }
        public double GetDistAtPoint(Point3d point) { return GetDistanceAtParameter(GetParameterAtPoint(point)); }
        public double GetParameterAtDistance(double dist)
        {
            var ps = Live(); double s = 0, e = 1e-9 * Math.Max(1, Math.Abs(dist));
            if (dist < -e) throw Cg.Err(ErrorStatus.InvalidInput);
            for (int i = 0; i < ps.Count; i++)
            {
                double l = ps[i].Len;
                if (dist <= s + l || i == ps.Count - 1)
                {
                    if (dist > s + l + e) throw Cg.Err(ErrorStatus.InvalidInput);
                    return Param(i, l == 0 ? 0 : Math.Max(0, Math.Min(1, (dist - s) / l)));
                }
                s += l;
            }
            throw Cg.Err(ErrorStatus.InvalidInput);
        }
        public double GetParameterAtPoint(Point3d point)
        {
            int i = Nearest(point, false, out double f, out double d);
            if (d > 1e3 * Cg.Tol(Pcs) + Slack) throw Cg.Err(ErrorStatus.InvalidInput);
            return Param(i, f);
        }
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            int i = Nearest(givenPoint, extend, out double f, out _);
            return f >= 0 && f <= 1 ? Eval(i, f) : Pcs[i].Pt(f);
        }
        public Point3d GetPointAtDist(double value) { return GetPointAtParameter(GetParameterAtDistance(value)); }
        public Point3d GetPointAtParameter(double value) { int i = Find(value, out double f); return Eval(i, f); }
        /// <summary>Derivative with respect to the parameter at the curve's point nearest the given one.</summary>
        public Vector3d GetFirstDerivative(Point3d point)
        {
            int i = Nearest(point, false, out double f, out _);
            var p = Pcs[i]; var t = p.Tan(f); double dp = p.P1 - p.P0;
            return dp == 0 ? t : new Vector3d(t.X / dp, t.Y / dp, t.Z / dp);
        }
        public virtual void ReverseCurve() { throw new NotImplementedException(); }
        public void Extend(bool extendStart, Point3d toPoint) { ExtendTo(extendStart, toPoint); }
        public Point3d EndPoint { get => Live().Last().B; set => SetEnd(value); }
        public Point3d StartPoint { get => Live()[0].A; set => SetStart(value); }
        public virtual bool Closed { get => false; set => throw Cg.Err(ErrorStatus.NotApplicable); }
        /// <summary>The enclosed area, an open curve closed by a straight line from its end to its start.</summary>
        public virtual double Area
        {
            get
            {
                var ps = Pcs;
                if (ps.Count == 0) return 0;
                var a = ps[0]; var b = ps[ps.Count - 1];
                return Math.Abs(Cg.Area(ps) + (b.Bx * a.Ay - a.Ax * b.By) / 2);
            }
        }
        public virtual double EndParam => Live().Last().P1;
        public virtual double StartParam => Live()[0].P0;
        public static Curve CreateFromGeCurve(Curve3d geCurve)
        {
            if (geCurve is LineSegment3d ls) return new Line(ls.StartPoint, ls.EndPoint);
            if (geCurve is CircularArc3d ca)
            {
                if (Cg.Same(ca.StartPoint, ca.EndPoint, 1e-12)) return new Circle(ca.Center, new Vector3d(0, 0, 1), ca.Radius);
                var pts = ca.GetSamplePoints(3);
                return Arc.Through(ca.StartPoint, pts[1].Point, ca.EndPoint);
            }
            throw new NotImplementedException();
        }
    }
}
