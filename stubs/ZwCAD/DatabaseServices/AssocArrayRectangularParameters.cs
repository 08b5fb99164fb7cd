// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AssocArrayRectangularParameters.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AssocArrayRectangularParameters : AssocArrayParameters
    {
        protected internal AssocArrayRectangularParameters() { }
        public AssocArrayRectangularParameters(double columnSpacing, double rowSpacing, double levelSpacing, int columnCount, int rowCount, int levelCount, double rowElevation, double axesAngle) { throw new NotImplementedException(); }
        public Vector3d XAxisDirection { get; set; }
        public Vector3d YAxisDirection { get; set; }
        public VertexRef BasePoint { get; set; }
    }
}
