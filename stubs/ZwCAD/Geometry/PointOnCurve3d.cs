// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): PointOnCurve3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class PointOnCurve3d : Entity3d
    {
        protected internal PointOnCurve3d() { }
        public Point3d Point => throw new NotImplementedException();
    }
}
