// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Point3d
    {
        public Point3d() { }
        public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        /// <summary>The point at plane coordinates (u, v): origin + u·uAxis + v·vAxis.</summary>
        public Point3d(PlanarEntity plane, Point2d point) : this() { this = plane.EvaluatePoint(point); }
        /// <summary>Equal within the global point tolerance (1e-10).</summary>
        public bool IsEqualTo(Point3d a) => IsEqualTo(a, Tolerance.Global);
        public double DistanceTo(Point3d point) => GetVectorTo(point).Length;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
        /// <summary>The plane coordinates of the point's orthogonal projection onto the plane.</summary>
        public Point2d Convert2d(PlanarEntity plane)
        {
            var d = plane.PointOnPlane.GetVectorTo(this);
            return new Point2d(d.DotProduct(plane.UAxis), d.DotProduct(plane.VAxis));
        }
        public Point3d TransformBy(Matrix3d leftSide)
        {
            var m = leftSide;
            double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z + m[0, 3];
            double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z + m[1, 3];
            double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z + m[2, 3];
            double w = m[3, 0] * X + m[3, 1] * Y + m[3, 2] * Z + m[3, 3];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public Vector3d GetVectorTo(Point3d point) => new Vector3d(point.X - X, point.Y - Y, point.Z - Z);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Point3d operator *(double d, Point3d p) => new Point3d(d * p.X, d * p.Y, d * p.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);

        internal bool IsEqualTo(Point3d a, Tolerance tolerance) => DistanceTo(a) <= tolerance.EqualPoint;
        internal Point3d Add(Vector3d v) => this + v;
        internal Point3d Subtract(Vector3d v) => this - v;
        /// <summary>Drops Z.</summary>
        internal Point2d Convert2d() => new Point2d(X, Y);
        internal Point3d MidPointTo(Point3d p) => new Point3d((X + p.X) / 2, (Y + p.Y) / 2, (Z + p.Z) / 2);
        /// <summary>The orthogonal projection onto the plane.</summary>
        internal Point3d OrthoProject(PlanarEntity plane) => this - plane.Normal * plane.PointOnPlane.GetVectorTo(this).DotProduct(plane.Normal);
    }
}
