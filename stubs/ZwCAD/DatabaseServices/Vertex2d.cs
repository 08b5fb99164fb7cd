// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Vertex2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Vertex2d : Vertex
    {
        protected internal Vertex2d() { }
        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth, double tangent) { throw new NotImplementedException(); }
        public double Bulge { get; set; }
        public Point3d Position { get; set; }
    }
}
