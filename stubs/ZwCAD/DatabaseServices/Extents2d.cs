// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Extents2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct Extents2d
    {
        public Point2d MaxPoint => throw new NotImplementedException();
        public Point2d MinPoint => throw new NotImplementedException();
    }
}
