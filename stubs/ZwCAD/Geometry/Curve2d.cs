// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Curve2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>A parametric 2D curve: EvaluatePoint(t) for t in [StartParameter, EndParameter].</summary>
    public partial class Curve2d : Entity2d
    {
        protected internal Curve2d() { }
        public bool IsClosed() => StartPoint.IsEqualTo(EndPoint);
        /// <summary>Full circles and ellipses are periodic with period 2π.</summary>
        public bool IsPeriodic(ref double period)
        {
            if (Period <= 0) return false;
            period = Period; return true;
        }
        /// <summary>Reverses the curve's direction in place (start and end swap) and returns it.</summary>
        public Curve2d GetReverseParameterCurve() { ReverseParameter(); return this; }
        public Point2d EndPoint => EvaluatePoint(EndParameter);
        public Point2d StartPoint => EvaluatePoint(StartParameter);

        internal virtual double StartParameter => 0;
        internal virtual double EndParameter => 1;
        internal virtual double Period => 0;
        internal virtual Point2d EvaluatePoint(double parameter) => throw new NotImplementedException();
        internal virtual void ReverseParameter() => throw new NotImplementedException();
    }
}
