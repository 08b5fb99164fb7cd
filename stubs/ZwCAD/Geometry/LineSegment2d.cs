// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LineSegment2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class LineSegment2d : LinearEntity2d
    {
        protected internal LineSegment2d() { }
        internal LineSegment2d(Point2d startPoint, Point2d endPoint) { PointOnLine = startPoint; Vector = endPoint - startPoint; }
        internal double Length => Vector.Length;
        internal override void ReverseParameter() { PointOnLine += Vector; Vector = Vector.Negate(); }
    }
}
