// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Vector3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Vector3d
    {
        public Vector3d() { }
        public Vector3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        /// <summary>u·uAxis + v·vAxis of the plane.</summary>
        public Vector3d(PlanarEntity plane, Vector2d vector) : this() { this = plane.UAxis * vector.X + plane.VAxis * vector.Y; }
        public bool IsPerpendicularTo(Vector3d v, Tolerance tolerance)
        {
            double a = Length, b = v.Length;
            return a > 0 && b > 0 && Math.Abs(DotProduct(v)) / (a * b) <= tolerance.EqualVector;
        }
        /// <summary>Angle of the projection onto the plane, counter-clockwise about its normal from its X axis, in [0, 2π).</summary>
        public double AngleOnPlane(PlanarEntity plane) => Geo.Norm2Pi(Math.Atan2(DotProduct(plane.VAxis), DotProduct(plane.UAxis)));
        public Vector2d Convert2d(PlanarEntity plane) => new Vector2d(DotProduct(plane.UAxis), DotProduct(plane.VAxis));
        /// <summary>Unit vector; a zero vector stays zero.</summary>
        public Vector3d GetNormal() { var l = Length; return l > 0 ? this / l : this; }
        /// <summary>Right-hand rotation about the axis (counter-clockwise looking down the axis).</summary>
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(double d, Vector3d v) => new Vector3d(d * v.X, d * v.Y, d * v.Z);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(d * v.X, d * v.Y, d * v.Z);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");

        internal Vector3d Add(Vector3d v) => this + v;
        internal Vector3d Subtract(Vector3d v) => new Vector3d(X - v.X, Y - v.Y, Z - v.Z);
        internal Vector3d Negate() => -this;
        internal Vector3d MultiplyBy(double d) => this * d;
        internal Vector3d DivideBy(double d) => this / d;
        internal double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        internal Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        /// <summary>Unsigned angle, in [0, π].</summary>
        internal double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        /// <summary>Angle from this to v counter-clockwise about referenceVector, in [0, 2π).</summary>
        internal double GetAngleTo(Vector3d v, Vector3d referenceVector)
        {
            var c = CrossProduct(v);
            double a = Math.Atan2(c.Length, DotProduct(v));
            return c.DotProduct(referenceVector) < 0 ? Geo.Norm2Pi(-a) : a;
        }
        /// <summary>The arbitrary-axis choice: Y×v when v is near Z, else Z×v; unit length.</summary>
        internal Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            return (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? YAxis.CrossProduct(n) : ZAxis.CrossProduct(n)).GetNormal();
        }
        internal bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        internal bool IsZeroLength(Tolerance tolerance) => Length <= tolerance.EqualVector;
        internal bool IsUnitLength() => Math.Abs(Length - 1) <= Tolerance.Global.EqualVector;
        internal bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        internal bool IsParallelTo(Vector3d v, Tolerance tolerance) => GetNormal().CrossProduct(v.GetNormal()).Length <= tolerance.EqualVector;
        internal bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;
        internal bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);
        internal bool IsEqualTo(Vector3d v) => Subtract(v).Length <= Tolerance.Global.EqualVector;
        internal bool IsEqualTo(Vector3d v, Tolerance tolerance) => Subtract(v).Length <= tolerance.EqualVector;
        /// <summary>The linear part of the matrix applied (no translation).</summary>
        internal Vector3d TransformBy(Matrix3d m) => new Vector3d(
            m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z, m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z, m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z);
        /// <summary>Drops Z.</summary>
        internal Vector2d Convert2d() => new Vector2d(X, Y);
    }
}
