// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BulgeVertex.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BulgeVertex
    {
        private readonly Point2d vertex;
        private readonly double bulge;
        protected internal BulgeVertex() { }
        internal BulgeVertex(Point2d vertex, double bulge) { this.vertex = vertex; this.bulge = bulge; }
        public double Bulge => bulge;
        public Point2d Vertex => vertex;
    }
}
