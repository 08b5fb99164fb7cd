// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): CircularArc2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class CircularArc2d : Curve2d
    {
        protected internal CircularArc2d() { }
        public bool IsClockWise => throw new NotImplementedException();
        public double EndAngle => throw new NotImplementedException();
        public double Radius => throw new NotImplementedException();
        public double StartAngle => throw new NotImplementedException();
        public Point2d Center => throw new NotImplementedException();
        public Vector2d ReferenceVector => throw new NotImplementedException();
    }
}
