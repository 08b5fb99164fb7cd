// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2dFitData.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class NurbCurve2dFitData
    {
        protected internal NurbCurve2dFitData() { }
        internal NurbCurve2dFitData(int degree, Point2dCollection fitPoints, Tolerance fitTolerance, Vector2d startTangent, Vector2d endTangent)
        { Degree = degree; FitPoints = fitPoints; FitTolerance = fitTolerance; StartTangent = startTangent; EndTangent = endTangent; }
        public int Degree { get; }
        public Point2dCollection FitPoints { get; }
        public Tolerance FitTolerance { get; }
        public Vector2d EndTangent { get; }
        public Vector2d StartTangent { get; }
    }
}
