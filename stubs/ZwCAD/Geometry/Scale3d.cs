// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Scale3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial struct Scale3d
    {
        public Scale3d(double factor) : this() { throw new NotImplementedException(); }
        public Scale3d(double x, double y, double z) : this() { throw new NotImplementedException(); }
    }
}
