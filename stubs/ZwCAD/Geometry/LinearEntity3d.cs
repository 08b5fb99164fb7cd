// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LinearEntity3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>Through PointOnLine (parameter 0) and PointOnLine + Vector (parameter 1).</summary>
    public abstract partial class LinearEntity3d : Curve3d
    {
        protected internal LinearEntity3d() { }
        /// <summary>The single crossing point, or null when the lines are parallel, skew or (segments) miss.</summary>
        public Point3d[] IntersectWith(LinearEntity3d line) => IntersectWith(line, Tolerance.Global);

        /// <summary>
        /// PointOnLine and Direction are internal in this stub. The ZwCAD class exposes them as
        /// public properties, and TransformBy and GetLength are also public there.
        /// </summary>
        internal Point3d PointOnLine { get; private protected set; }
        internal Vector3d Vector { get; private protected set; }
        internal Vector3d Direction => Vector.GetNormal();
        internal virtual bool IsBounded => false;
        internal Point3d[] IntersectWith(LinearEntity3d line, Tolerance tolerance)
        {
            Vector3d u = Vector, v = line.Vector, w = line.PointOnLine.GetVectorTo(PointOnLine);
            double a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w), den = a * c - b * b;
            if (a == 0 || c == 0 || den <= 1e-20 * a * c) return null;
            double s = (b * e - c * d) / den, t = (a * e - b * d) / den;
            Point3d p = EvaluatePoint(s), q = line.EvaluatePoint(t);
            double tol = tolerance.EqualPoint;
            if (p.DistanceTo(q) > tol) return null;
            if (IsBounded && (s < -tol / Math.Sqrt(a) || s > 1 + tol / Math.Sqrt(a))) return null;
            if (line.IsBounded && (t < -tol / Math.Sqrt(c) || t > 1 + tol / Math.Sqrt(c))) return null;
            return new[] { p };
        }
        internal override Point3d EvaluatePoint(double parameter) => PointOnLine + Vector * parameter;
        internal override double GetParameterOf(Point3d point)
        {
            double l2 = Vector.DotProduct(Vector);
            double t = l2 == 0 ? 0 : PointOnLine.GetVectorTo(point).DotProduct(Vector) / l2;
            return IsBounded ? Math.Max(0, Math.Min(1, t)) : t;
        }
        internal override double GetLength(double fromParameter, double toParameter) => Math.Abs(toParameter - fromParameter) * Vector.Length;
        internal override Entity3d TransformBy(Matrix3d transform)
        {
            var end = (PointOnLine + Vector).TransformBy(transform);
            PointOnLine = PointOnLine.TransformBy(transform); Vector = PointOnLine.GetVectorTo(end);
            return this;
        }
    }
}
