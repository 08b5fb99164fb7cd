// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Extents3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct Extents3d
    {
        public Extents3d() { }
        public Extents3d(Point3d min, Point3d max) : this() { throw new NotImplementedException(); }
        public void AddExtents(Extents3d src) { throw new NotImplementedException(); }
        public void AddPoint(Point3d point) { throw new NotImplementedException(); }
        public void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
        public static bool operator !=(Extents3d a, Extents3d b) { throw new NotImplementedException(); }
        public static bool operator ==(Extents3d a, Extents3d b) { throw new NotImplementedException(); }
        public Point3d MaxPoint => throw new NotImplementedException();
        public Point3d MinPoint => throw new NotImplementedException();
    }
}
