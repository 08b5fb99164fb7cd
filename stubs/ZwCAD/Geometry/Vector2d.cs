// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Vector2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Vector2d
    {
        public Vector2d(double x, double y) : this() { X = x; Y = y; }
        public static Vector2d operator /(Vector2d v, double d) => new Vector2d(v.X / d, v.Y / d);
        /// <summary>Radians counter-clockwise from +X, in [0, 2π).</summary>
        public double Angle => Geo.Norm2Pi(Math.Atan2(Y, X));
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double X { get; }
        public double Y { get; }
        public override string ToString() => FormattableString.Invariant($"({X},{Y})");

        internal static Vector2d XAxis => new Vector2d(1, 0);
        internal static Vector2d YAxis => new Vector2d(0, 1);
        internal Vector2d Add(Vector2d v) => new Vector2d(X + v.X, Y + v.Y);
        internal Vector2d Subtract(Vector2d v) => new Vector2d(X - v.X, Y - v.Y);
        internal Vector2d Negate() => new Vector2d(-X, -Y);
        internal Vector2d MultiplyBy(double d) => new Vector2d(X * d, Y * d);
        internal double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        /// <summary>Z of the 3D cross product: positive when v lies counter-clockwise of this.</summary>
        internal double CrossProduct(Vector2d v) => X * v.Y - Y * v.X;
        internal Vector2d GetNormal() { var l = Length; return l > 0 ? this / l : this; }
        /// <summary>Unsigned angle to v, in [0, π].</summary>
        internal double GetAngleTo(Vector2d v) => Math.Abs(Math.Atan2(CrossProduct(v), DotProduct(v)));
        /// <summary>Turned 90° counter-clockwise.</summary>
        internal Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);
        internal Vector2d RotateBy(double angle) { double c = Math.Cos(angle), s = Math.Sin(angle); return new Vector2d(X * c - Y * s, X * s + Y * c); }
        internal bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        internal bool IsParallelTo(Vector2d v) => Math.Abs(GetNormal().CrossProduct(v.GetNormal())) <= Tolerance.Global.EqualVector;
        internal Vector3d Convert3d() => new Vector3d(X, Y, 0);
    }
}
