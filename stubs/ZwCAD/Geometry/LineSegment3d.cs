// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LineSegment3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class LineSegment3d : LinearEntity3d
    {
        protected internal LineSegment3d() { }
        internal LineSegment3d(Point3d startPoint, Point3d endPoint) { PointOnLine = startPoint; Vector = startPoint.GetVectorTo(endPoint); }
        public double Length => Vector.Length;
        internal override bool IsBounded => true;
        internal Point3d MidPoint => EvaluatePoint(0.5);
    }
}
