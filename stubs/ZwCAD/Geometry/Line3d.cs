// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Line3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Line3d : LinearEntity3d
    {
        protected internal Line3d() { }
        public Line3d(Point3d point1, Point3d point2) { throw new NotImplementedException(); }
    }
}
