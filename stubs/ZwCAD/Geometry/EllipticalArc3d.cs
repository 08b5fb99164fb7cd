// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): EllipticalArc3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class EllipticalArc3d : Curve3d
    {
        protected internal EllipticalArc3d() { }
        public EllipticalArc3d(Point3d center, Vector3d majorAxis, Vector3d minorAxis, double majorRadius, double minorRadius) { throw new NotImplementedException(); }
        public Point3d[] IntersectWith(LinearEntity3d line) { throw new NotImplementedException(); }
    }
}
