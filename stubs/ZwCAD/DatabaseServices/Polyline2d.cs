// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Polyline2d : Curve, IEnumerable
    {
        protected internal Polyline2d() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId AppendVertex(Vertex2d vertexToAppend) { throw new NotImplementedException(); }
        public double Length => throw new NotImplementedException();
        public Poly2dType PolyType { get; set; }
    }
}
