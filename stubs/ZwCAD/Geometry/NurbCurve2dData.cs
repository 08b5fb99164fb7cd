// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2dData.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class NurbCurve2dData
    {
        protected internal NurbCurve2dData() { }
        public bool Rational => throw new NotImplementedException();
        public DoubleCollection Weights => throw new NotImplementedException();
        public int Degree => throw new NotImplementedException();
        public KnotCollection Knots => throw new NotImplementedException();
        public Point2dCollection ControlPoints => throw new NotImplementedException();
    }
}
