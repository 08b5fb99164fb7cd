// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Point2d
    {
        public Point2d() { }
        public Point2d(double x, double y) : this() { X = x; Y = y; }
        public double GetDistanceTo(Point2d point) => (point - this).Length;
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Vector2d operator -(Point2d p, Point2d q) => new Vector2d(p.X - q.X, p.Y - q.Y);
        public double X { get; }
        public double Y { get; }
        public override string ToString() => FormattableString.Invariant($"({X},{Y})");

        internal static Point2d Origin => new Point2d(0, 0);
        internal Vector2d GetVectorTo(Point2d point) => point - this;
        internal Point2d Add(Vector2d v) => this + v;
        internal Point2d Subtract(Vector2d v) => new Point2d(X - v.X, Y - v.Y);
        internal bool IsEqualTo(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;
        internal bool IsEqualTo(Point2d point) => IsEqualTo(point, Tolerance.Global);
        internal Point3d Convert3d(double z = 0) => new Point3d(X, Y, z);
    }
}
