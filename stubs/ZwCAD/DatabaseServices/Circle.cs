// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Circle.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Circle : Curve
    {
        protected internal Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { throw new NotImplementedException(); }
        public double Radius { get; set; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; }
    }
}
