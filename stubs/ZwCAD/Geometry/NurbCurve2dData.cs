// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2dData.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class NurbCurve2dData
    {
        protected internal NurbCurve2dData() { }
        internal NurbCurve2dData(int degree, bool rational, Point2dCollection controlPoints, KnotCollection knots, DoubleCollection weights)
        { Degree = degree; Rational = rational; ControlPoints = controlPoints; Knots = knots; Weights = weights; }
        public bool Rational { get; }
        public DoubleCollection Weights { get; }
        public int Degree { get; }
        public KnotCollection Knots { get; }
        public Point2dCollection ControlPoints { get; }
    }
}
