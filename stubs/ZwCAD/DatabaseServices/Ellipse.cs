// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Ellipse.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// An ellipse C + U cos t + V sin t (U the major, V the minor semi-axis) for t from its start to
    /// its end parameter; worked on as fine chords, points evaluated exactly.
    /// </summary>
    public partial class Ellipse : Curve
    {
        private Point3d c;
        private Vector3d u, v;
        private double t0, t1;
        protected internal Ellipse() { }
        /// <summary>The angles are measured from the major axis and turned into parameters.</summary>
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            double P(double a) => Math.Atan2(Math.Sin(a), radiusRatio * Math.Cos(a));
            bool full = Math.Abs(Math.Abs(endAngle - startAngle) - Cg.TwoPi) < 1e-9 || endAngle == startAngle;
            double s = full ? 0 : P(startAngle), e = full ? Cg.TwoPi : P(endAngle);
            while (e <= s) e += Cg.TwoPi;
            Set(center, majorAxis, Cg.Mul(Cg.Cross(unitNormal, majorAxis), radiusRatio), s, e);
        }
        internal override string DxfName => "ELLIPSE";
        internal override double PlaneZ => c.Z;
        internal override Vector3d PlaneNormal { get { var w = Cg.Cross(u, v); return Cg.Mul(w, 1 / Cg.Len(w)); } }
        public override bool Closed { get => t1 - t0 >= Cg.TwoPi - 1e-9; set => throw Cg.Err(ErrorStatus.NotApplicable); }

        /// <summary>The ellipse C + a cos t + b sin t for any conjugate semi-diameters a, b (re-based on its axes).</summary>
        private void Set(Point3d cc, Vector3d a, Vector3d b, double s, double e)
        {
            double k = 0.5 * Math.Atan2(2 * Cg.Dot(a, b), Cg.Dot(a, a) - Cg.Dot(b, b));
            c = cc;
            u = Cg.Mul(a, Math.Cos(k)) + Cg.Mul(b, Math.Sin(k));
            v = Cg.Mul(b, Math.Cos(k)) + Cg.Mul(a, -Math.Sin(k));
            double s1 = Cg.Norm(s - k);
            if (s1 >= Cg.TwoPi - 1e-12) s1 = 0;
            t0 = s1; t1 = s1 + (e - s);
        }

        /// <summary>The ellipse of a circle (radius r, x axis at world angle w0, turning clockwise when flip) for parameters s..e.</summary>
        internal static Ellipse Conjugate(Point3d center, double w0, double r, bool flip, double s, double e)
        {
            var el = new Ellipse();
            var a = new Vector3d(r * Math.Cos(w0), r * Math.Sin(w0), 0);
            var b = flip ? new Vector3d(a.Y, -a.X, 0) : new Vector3d(-a.Y, a.X, 0);
            el.Set(center, a, b, s, e);
            return el;
        }

        private Point3d At(double t) => Cg.Add(Cg.Add(c, Cg.Mul(u, Math.Cos(t))), Cg.Mul(v, Math.Sin(t)));
        internal override List<Pc> Build()
        {
            int n = Math.Max(8, Math.Min(4096, (int)Math.Ceiling(1024 * (t1 - t0) / Cg.TwoPi)));
            var ps = new List<Pc>();
            for (int i = 0; i < n; i++)
            {
                double a = t0 + (t1 - t0) * i / n, b = i + 1 == n ? t1 : t0 + (t1 - t0) * (i + 1) / n;
                ps.Add(Pc.Line(At(a), At(b), a, b));
            }
            return ps;
        }
        internal override Point3d Eval(int i, double f) { var p = Pcs[i]; return At(p.P0 + f * (p.P1 - p.P0)); }
        internal override double Slack => 1e-5 * Cg.Len(u);
        public override void TransformBy(Matrix3d transform)
        {
            var cc = c.TransformBy(transform);
            var a = Cg.Sub(Cg.Add(c, u).TransformBy(transform), cc); var b = Cg.Sub(Cg.Add(c, v).TransformBy(transform), cc);
            Changing(); Set(cc, a, b, t0, t1);
        }
        internal override Curve SubCurve(double s, double e) { var el = new Ellipse(); el.Set(c, u, v, s, e); return el; }
    }
}
