// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): EllipticalArc2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class EllipticalArc2d : Curve2d
    {
        protected internal EllipticalArc2d() { }
        public double EndAngle => throw new NotImplementedException();
        public double MajorRadius => throw new NotImplementedException();
        public double MinorRadius => throw new NotImplementedException();
        public double StartAngle => throw new NotImplementedException();
        public Point2d Center => throw new NotImplementedException();
        public Vector2d MajorAxis => throw new NotImplementedException();
    }
}
