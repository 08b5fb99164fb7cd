// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Vector2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Vector2d
    {
        public Vector2d(double x, double y) : this() { throw new NotImplementedException(); }
        public static Vector2d operator /(Vector2d v, double d) { throw new NotImplementedException(); }
        public double Angle => throw new NotImplementedException();
        public double Length => throw new NotImplementedException();
        public double X => throw new NotImplementedException();
        public double Y => throw new NotImplementedException();
    }
}
