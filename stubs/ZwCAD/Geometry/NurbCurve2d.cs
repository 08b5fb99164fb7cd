// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class NurbCurve2d : Curve2d
    {
        protected internal NurbCurve2d() { }
        public bool HasFitData => throw new NotImplementedException();
        public NurbCurve2dData DefinitionData => throw new NotImplementedException();
        public NurbCurve2dFitData FitData => throw new NotImplementedException();
    }
}
