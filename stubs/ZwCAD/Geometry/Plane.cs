// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Plane.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Plane : PlanarEntity
    {
        public Plane() { }
        public Plane(Point3d origin, Vector3d normal) { throw new NotImplementedException(); }
        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) { throw new NotImplementedException(); }
    }
}
