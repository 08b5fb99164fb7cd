// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2dFitData.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class NurbCurve2dFitData
    {
        protected internal NurbCurve2dFitData() { }
        public int Degree => throw new NotImplementedException();
        public Point2dCollection FitPoints => throw new NotImplementedException();
        public Tolerance FitTolerance => throw new NotImplementedException();
        public Vector2d EndTangent => throw new NotImplementedException();
        public Vector2d StartTangent => throw new NotImplementedException();
    }
}
