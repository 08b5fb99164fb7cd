// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Point3d
    {
        public Point3d() { }
        public Point3d(double x, double y, double z) : this() { throw new NotImplementedException(); }
        public Point3d(PlanarEntity plane, Point2d point) : this() { throw new NotImplementedException(); }
        public bool IsEqualTo(Point3d a) { throw new NotImplementedException(); }
        public double DistanceTo(Point3d point) { throw new NotImplementedException(); }
        public bool Equals(object obj) { throw new NotImplementedException(); }
        public string ToString() { throw new NotImplementedException(); }
        public Point2d Convert2d(PlanarEntity plane) { throw new NotImplementedException(); }
        public Point3d TransformBy(Matrix3d leftSide) { throw new NotImplementedException(); }
        public Vector3d GetAsVector() { throw new NotImplementedException(); }
        public Vector3d GetVectorTo(Point3d point) { throw new NotImplementedException(); }
        public static bool operator ==(Point3d a, Point3d b) { throw new NotImplementedException(); }
        public static bool operator !=(Point3d a, Point3d b) { throw new NotImplementedException(); }
        public static Point3d operator -(Point3d p, Vector3d v) { throw new NotImplementedException(); }
        public static Point3d operator *(double d, Point3d p) { throw new NotImplementedException(); }
        public static Point3d operator +(Point3d p, Vector3d v) { throw new NotImplementedException(); }
        public double X => throw new NotImplementedException();
        public double Y => throw new NotImplementedException();
        public double Z => throw new NotImplementedException();
        public static Point3d Origin => throw new NotImplementedException();
    }
}
