// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Extents2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct Extents2d
    {
        internal Extents2d(Point2d min, Point2d max) : this() { MinPoint = min; MaxPoint = max; }
        public Point2d MaxPoint { get; }
        public Point2d MinPoint { get; }
    }
}
