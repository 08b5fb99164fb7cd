// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Arc.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Arc : Curve
    {
        protected internal Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) { throw new NotImplementedException(); }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) { throw new NotImplementedException(); }
        public double EndAngle { get; set; }
        public double Length => throw new NotImplementedException();
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; }
    }
}
