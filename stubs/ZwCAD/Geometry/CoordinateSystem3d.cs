// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CoordinateSystem3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct CoordinateSystem3d
    {
        internal CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) : this(origin, xAxis, yAxis, xAxis.CrossProduct(yAxis).GetNormal()) { }
        internal CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis, Vector3d zAxis) : this() { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; Zaxis = zAxis; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        internal Vector3d Zaxis { get; }
    }
}
