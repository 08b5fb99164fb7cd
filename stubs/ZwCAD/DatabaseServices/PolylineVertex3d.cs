// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): PolylineVertex3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class PolylineVertex3d : Vertex
    {
        protected internal PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) { throw new NotImplementedException(); }
        public Point3d Position { get; set; }
    }
}
