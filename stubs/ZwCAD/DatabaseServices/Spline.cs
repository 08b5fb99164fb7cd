// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Spline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A NURBS curve (control points, knots, weights; parameters span the knots), or a curve
    /// through fit points (cubic Hermite pieces over chord lengths, the parameter); worked on as
    /// fine chords, points evaluated exactly.
    /// </summary>
    public partial class Spline : Curve
    {
        private int degree;
        private List<Point3d> ctrl = new List<Point3d>(), fit = new List<Point3d>();
        private List<double> knots = new List<double>(), weights = new List<double>(), u = new List<double>();
        private Vector3d t0, t1;
        private bool closedFlag;

        protected internal Spline() { }
        /// <summary>
        /// The periodic flag and the two tolerances are ignored in this stub, while ZwCAD takes
        /// them into account when it builds the spline.
        /// </summary>
        public Spline(int degree, bool rational, bool closed, bool periodic, Point3dCollection controlPoints, DoubleCollection knots, DoubleCollection weights, double controlPointTolerance, double knotTolerance)
        {
            this.degree = degree; closedFlag = closed;
            foreach (Point3d p in controlPoints) ctrl.Add(p);
            for (int i = 0; i < knots.Count; i++) this.knots.Add(knots[i]);
            for (int i = 0; i < ctrl.Count; i++) this.weights.Add(rational && weights != null && i < weights.Count ? weights[i] : 1);
            if (this.knots.Count != ctrl.Count + degree + 1) throw Cg.Err(ErrorStatus.InvalidInput);
        }
        /// <summary>
        /// Order and fitTolerance are ignored: this stub always runs cubic Hermite pieces through
        /// every fit point, while ZwCAD builds a NURBS spline from the points and with a nonzero
        /// fitTolerance may pass within it of them rather than through them.
        /// </summary>
        public Spline(Point3dCollection point, Vector3d startTangent, Vector3d endTangent, int order, double fitTolerance)
        {
            foreach (Point3d p in point) fit.Add(p);
            if (fit.Count < 2) throw Cg.Err(ErrorStatus.InvalidInput);
            t0 = startTangent; t1 = endTangent; degree = 3;
            Chords();
        }
        internal override string DxfName => "SPLINE";
        public override object Clone()
        {
            var c = (Spline)base.Clone();
            c.ctrl = new List<Point3d>(ctrl); c.fit = new List<Point3d>(fit); c.knots = new List<double>(knots);
            c.weights = new List<double>(weights); c.u = new List<double>(u);
            return c;
        }
        private void Chords() { u = new List<double> { 0 }; for (int i = 1; i < fit.Count; i++) u.Add(u[i - 1] + Math.Max(Cg.Dist(fit[i - 1], fit[i]), 1e-12)); }
        private double Lo => fit.Count > 0 ? 0 : knots[degree];
        private double Hi => fit.Count > 0 ? u[u.Count - 1] : knots[ctrl.Count];

        private Point3d At(double t)
        {
            if (fit.Count > 0) return Hermite(t);
            int n = ctrl.Count, p = degree, s = p;
            t = Math.Max(Lo, Math.Min(Hi, t));
            while (s < n - 1 && t >= knots[s + 1]) s++;
            var d = new double[p + 1, 4];
            for (int j = 0; j <= p; j++)
            {
                var c = ctrl[j + s - p]; double w = weights[j + s - p];
                d[j, 0] = c.X * w; d[j, 1] = c.Y * w; d[j, 2] = c.Z * w; d[j, 3] = w;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double den = knots[j + 1 + s - r] - knots[j + s - p], a = den == 0 ? 0 : (t - knots[j + s - p]) / den;
                    for (int k = 0; k < 4; k++) d[j, k] = (1 - a) * d[j - 1, k] + a * d[j, k];
                }
            return new Point3d(d[p, 0] / d[p, 3], d[p, 1] / d[p, 3], d[p, 2] / d[p, 3]);
        }

        private Vector3d Tangent(int i)
        {
            int n = fit.Count;
            Vector3d given = i == 0 ? t0 : i == n - 1 ? t1 : default;
            if ((i == 0 || i == n - 1) && Cg.Len(given) > 1e-12) return Cg.Mul(given, 1 / Cg.Len(given));
            int a = Math.Max(0, i - 1), b = Math.Min(n - 1, i + 1);
            return Cg.Mul(Cg.Sub(fit[b], fit[a]), 1 / (u[b] - u[a]));
        }

        private Point3d Hermite(double t)
        {
            int i = 0;
            while (i < fit.Count - 2 && t > u[i + 1]) i++;
            double h = u[i + 1] - u[i], s = Math.Max(0, Math.Min(1, (t - u[i]) / h));
            double h00 = 2 * s * s * s - 3 * s * s + 1, h10 = s * s * s - 2 * s * s + s, h01 = -2 * s * s * s + 3 * s * s, h11 = s * s * s - s * s;
            var ta = Tangent(i); var tb = Tangent(i + 1); var a = fit[i]; var b = fit[i + 1];
            return new Point3d(h00 * a.X + h10 * h * ta.X + h01 * b.X + h11 * h * tb.X,
                               h00 * a.Y + h10 * h * ta.Y + h01 * b.Y + h11 * h * tb.Y,
                               h00 * a.Z + h10 * h * ta.Z + h01 * b.Z + h11 * h * tb.Z);
        }

        internal override List<Pc> Build()
        {
            var ts = new List<double>();
            var spans = fit.Count > 0 ? u : knots.Skip(degree).Take(ctrl.Count - degree + 1).Distinct().ToList();
            for (int i = 0; i + 1 < spans.Count; i++)
                for (int k = 0; k < 16; k++) ts.Add(spans[i] + (spans[i + 1] - spans[i]) * k / 16);
            ts.Add(Hi);
            var ps = new List<Pc>();
            for (int i = 0; i + 1 < ts.Count; i++) ps.Add(Pc.Line(At(ts[i]), At(ts[i + 1]), ts[i], ts[i + 1]));
            return ps;
        }
        internal override Point3d Eval(int i, double f) { var p = Pcs[i]; return At(p.P0 + f * (p.P1 - p.P0)); }
        internal override double Slack => 1e-4 * Pcs.Sum(p => p.Len);
        public override bool Closed { get => closedFlag || Cg.Same(At(Lo), At(Hi), 1e-10); set => throw Cg.Err(ErrorStatus.NotApplicable); }

        /// <summary>A polyline through the points of the spline's chords.</summary>
        public Curve ToPolyline()
        {
            var ps = Pcs; var pl = new Polyline();
            for (int i = 0; i < ps.Count; i++) pl.AddVertexAt(i, new Point2d(ps[i].Ax, ps[i].Ay), 0, 0, 0);
            if (Closed) pl.Closed = true;
            else pl.AddVertexAt(ps.Count, new Point2d(ps[ps.Count - 1].Bx, ps[ps.Count - 1].By), 0, 0, 0);
            pl.Elevation = ps[0].Az;
            pl.SetPropertiesFrom(this);
            return pl;
        }
        public Point3d GetFitPointAt(int index) { if (index < 0 || index >= fit.Count) throw Cg.Err(ErrorStatus.InvalidIndex); return fit[index]; }
        public int NumFitPoints => fit.Count;

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d V(Point3d at, Vector3d t) => Cg.Sub(Cg.Add(at, t).TransformBy(transform), at.TransformBy(transform));
            Changing();
            if (fit.Count > 0) { t0 = V(fit[0], t0); t1 = V(fit[fit.Count - 1], t1); }
            ctrl = ctrl.Select(p => p.TransformBy(transform)).ToList();
            fit = fit.Select(p => p.TransformBy(transform)).ToList();
            if (fit.Count > 0) Chords();
        }
        internal override Curve SubCurve(double a, double b)
        {
            var pts = new Point3dCollection();
            for (int k = 0; k <= 16; k++) { double t = a + (b - a) * k / 16; pts.Add(At(t > Hi ? t - (Hi - Lo) : t)); }
            return new Spline(pts, default, default, 4, 0);
        }
    }
}
