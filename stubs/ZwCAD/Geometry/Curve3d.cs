// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Curve3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Curve3d : Entity3d
    {
        protected internal Curve3d() { }
        public PointOnCurve3d[] GetSamplePoints(int numSample) { throw new NotImplementedException(); }
        public Point3d EndPoint => throw new NotImplementedException();
        public Point3d StartPoint => throw new NotImplementedException();
    }
}
