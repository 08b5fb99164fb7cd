// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Curve3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// A parametric curve: EvaluatePoint(t) for t in [StartParameter, EndParameter]. Lines and
    /// segments run 0..1 from their first to their second point; arcs are parametrised by angle.
    /// </summary>
    public partial class Curve3d : Entity3d
    {
        protected internal Curve3d() { }
        /// <summary>numSample points evenly spaced in parameter, both ends included.</summary>
        public PointOnCurve3d[] GetSamplePoints(int numSample)
        {
            if (numSample < 2) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            double a = StartParameter, b = EndParameter;
            return Enumerable.Range(0, numSample).Select(i => a + (b - a) * i / (numSample - 1))
                .Select(t => new PointOnCurve3d(this, t, EvaluatePoint(t))).ToArray();
        }
        public Point3d EndPoint => EvaluatePoint(EndParameter);
        public Point3d StartPoint => EvaluatePoint(StartParameter);

        internal virtual double StartParameter => 0;
        internal virtual double EndParameter => 1;
        internal virtual Point3d EvaluatePoint(double parameter) => throw new NotImplementedException();
        /// <summary>Parameter of the curve point nearest to the point (numeric unless overridden).</summary>
        internal virtual double GetParameterOf(Point3d point)
        {
            double a = StartParameter, b = EndParameter; const int n = 256; int best = 0; double bd = double.MaxValue;
            for (int i = 0; i <= n; i++) { var d = point.DistanceTo(EvaluatePoint(a + (b - a) * i / n)); if (d < bd) { bd = d; best = i; } }
            double lo = a + (b - a) * Math.Max(0, best - 1) / n, hi = a + (b - a) * Math.Min(n, best + 1) / n;
            for (int k = 0; k < 100; k++)
            {
                double m1 = lo + (hi - lo) * 0.382, m2 = lo + (hi - lo) * 0.618;
                if (point.DistanceTo(EvaluatePoint(m1)) < point.DistanceTo(EvaluatePoint(m2))) hi = m2; else lo = m1;
            }
            return (lo + hi) / 2;
        }
        internal PointOnCurve3d GetClosestPointTo(Point3d point) { var t = GetParameterOf(point); return new PointOnCurve3d(this, t, EvaluatePoint(t)); }
        internal double GetDistanceTo(Point3d point) => point.DistanceTo(GetClosestPointTo(point).Point);
        internal bool IsOn(Point3d point) => IsOn(point, Tolerance.Global);
        internal bool IsOn(Point3d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;
        internal bool IsClosed() => StartPoint.IsEqualTo(EndPoint);
        /// <summary>Arc length between two parameters (numeric unless overridden).</summary>
        internal virtual double GetLength(double fromParameter, double toParameter)
        {
            double len = 0; var p = EvaluatePoint(fromParameter); const int n = 1024;
            for (int i = 1; i <= n; i++) { var q = EvaluatePoint(fromParameter + (toParameter - fromParameter) * i / n); len += p.DistanceTo(q); p = q; }
            return len;
        }
        /// <summary>Intersections of lines, segments, circular and elliptical arcs (null when none).</summary>
        internal Point3d[] IntersectWith(Curve3d other)
        {
            switch (this)
            {
                case LinearEntity3d l when other is LinearEntity3d l2: return l.IntersectWith(l2);
                case LinearEntity3d l when other is CircularArc3d a: return a.IntersectWith(l);
                case LinearEntity3d l when other is EllipticalArc3d e: return e.IntersectWith(l);
                case CircularArc3d a when other is LinearEntity3d l: return a.IntersectWith(l);
                case CircularArc3d a when other is CircularArc3d a2: return a.IntersectWith(a2);
                case EllipticalArc3d e when other is LinearEntity3d l: return e.IntersectWith(l);
            }
            throw new NotImplementedException();
        }
    }
}
