// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CoordinateSystem3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct CoordinateSystem3d
    {
        public Point3d Origin => throw new NotImplementedException();
        public Vector3d Xaxis => throw new NotImplementedException();
        public Vector3d Yaxis => throw new NotImplementedException();
    }
}
