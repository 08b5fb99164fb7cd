// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Ellipse.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Ellipse : Curve
    {
        protected internal Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle) { throw new NotImplementedException(); }
    }
}
