// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): PlanarEntity.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class PlanarEntity : Entity3d
    {
        protected internal PlanarEntity() { }
        public CoordinateSystem3d GetCoordinateSystem() { throw new NotImplementedException(); }
        public Point3d EvaluatePoint(Point2d parameter) { throw new NotImplementedException(); }
        public Vector3d Normal => throw new NotImplementedException();
    }
}
