// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): LineSegment2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class LineSegment2d : LinearEntity2d
    {
        protected internal LineSegment2d() { }
    }
}
