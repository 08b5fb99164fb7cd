// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Vector3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Vector3d
    {
        public Vector3d() { }
        public Vector3d(double x, double y, double z) : this() { throw new NotImplementedException(); }
        public Vector3d(PlanarEntity plane, Vector2d vector) : this() { throw new NotImplementedException(); }
        public bool IsPerpendicularTo(Vector3d v, Tolerance tolerance) { throw new NotImplementedException(); }
        public double AngleOnPlane(PlanarEntity plane) { throw new NotImplementedException(); }
        public Vector2d Convert2d(PlanarEntity plane) { throw new NotImplementedException(); }
        public Vector3d GetNormal() { throw new NotImplementedException(); }
        public Vector3d RotateBy(double angle, Vector3d axis) { throw new NotImplementedException(); }
        public static Vector3d operator -(Vector3d a) { throw new NotImplementedException(); }
        public static Vector3d operator *(double d, Vector3d v) { throw new NotImplementedException(); }
        public static Vector3d operator *(Vector3d v, double d) { throw new NotImplementedException(); }
        public static Vector3d operator /(Vector3d v, double d) { throw new NotImplementedException(); }
        public static Vector3d operator +(Vector3d a, Vector3d b) { throw new NotImplementedException(); }
        public double Length => throw new NotImplementedException();
        public double X => throw new NotImplementedException();
        public double Y => throw new NotImplementedException();
        public double Z => throw new NotImplementedException();
        public static Vector3d XAxis => throw new NotImplementedException();
        public static Vector3d YAxis => throw new NotImplementedException();
        public static Vector3d ZAxis => throw new NotImplementedException();
    }
}
