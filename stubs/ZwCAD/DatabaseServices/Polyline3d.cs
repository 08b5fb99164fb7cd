// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Polyline3d : Curve, IEnumerable
    {
        protected internal Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed) { throw new NotImplementedException(); }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend) { throw new NotImplementedException(); }
        public double Length => throw new NotImplementedException();
        public Poly3dType PolyType { get; set; }
    }
}
