// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LineSegment3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class LineSegment3d : LinearEntity3d
    {
        protected internal LineSegment3d() { }
        public double Length => throw new NotImplementedException();
    }
}
