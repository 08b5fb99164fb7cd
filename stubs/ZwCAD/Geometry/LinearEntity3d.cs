// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LinearEntity3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class LinearEntity3d : Curve3d
    {
        protected internal LinearEntity3d() { }
        public Point3d[] IntersectWith(LinearEntity3d line) { throw new NotImplementedException(); }
    }
}
