// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BulgeVertex.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BulgeVertex
    {
        protected internal BulgeVertex() { }
        public double Bulge => throw new NotImplementedException();
        public Point2d Vertex => throw new NotImplementedException();
    }
}
