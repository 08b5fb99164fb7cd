// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Matrix3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Matrix3d
    {
        public bool IsUniscaledOrtho() { throw new NotImplementedException(); }
        public Matrix3d Inverse() { throw new NotImplementedException(); }
        public Matrix3d PostMultiplyBy(Matrix3d rightSide) { throw new NotImplementedException(); }
        public static Matrix3d operator *(Matrix3d a, Matrix3d b) { throw new NotImplementedException(); }
        public CoordinateSystem3d CoordinateSystem3d => throw new NotImplementedException();
        public static Matrix3d Displacement(Vector3d vector) { throw new NotImplementedException(); }
        public static Matrix3d Mirroring(Line3d line) { throw new NotImplementedException(); }
        public static Matrix3d Mirroring(Point3d point) { throw new NotImplementedException(); }
        public static Matrix3d PlaneToWorld(Plane plane) { throw new NotImplementedException(); }
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center) { throw new NotImplementedException(); }
        public static Matrix3d Scaling(double scaleAll, Point3d center) { throw new NotImplementedException(); }
        public static Matrix3d Identity => throw new NotImplementedException();
    }
}
