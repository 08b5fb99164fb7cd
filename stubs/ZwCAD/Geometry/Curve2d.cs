// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Curve2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Curve2d : Entity2d
    {
        protected internal Curve2d() { }
        public bool IsClosed() { throw new NotImplementedException(); }
        public bool IsPeriodic(ref double period) { throw new NotImplementedException(); }
        public Curve2d GetReverseParameterCurve() { throw new NotImplementedException(); }
        public Point2d EndPoint => throw new NotImplementedException();
        public Point2d StartPoint => throw new NotImplementedException();
    }
}
