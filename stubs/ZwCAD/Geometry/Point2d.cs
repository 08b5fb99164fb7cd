// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Point2d
    {
        public Point2d() { }
        public Point2d(double x, double y) : this() { throw new NotImplementedException(); }
        public double GetDistanceTo(Point2d point) { throw new NotImplementedException(); }
        public static Point2d operator +(Point2d p, Vector2d v) { throw new NotImplementedException(); }
        public static Vector2d operator -(Point2d p, Point2d q) { throw new NotImplementedException(); }
        public double X => throw new NotImplementedException();
        public double Y => throw new NotImplementedException();
    }
}
