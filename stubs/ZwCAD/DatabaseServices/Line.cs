// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Line.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Line : Curve
    {
        protected internal Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { throw new NotImplementedException(); }
        public double Length => throw new NotImplementedException();
    }
}
