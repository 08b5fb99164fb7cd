// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Line3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>The unbounded line through two points.</summary>
    public partial class Line3d : LinearEntity3d
    {
        protected internal Line3d() { }
        public Line3d(Point3d point1, Point3d point2)
        {
            if (point1.IsEqualTo(point2)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            PointOnLine = point1; Vector = point1.GetVectorTo(point2);
        }
    }
}
