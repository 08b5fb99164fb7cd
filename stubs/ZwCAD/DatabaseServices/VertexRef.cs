// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): VertexRef.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class VertexRef
    {
        protected internal VertexRef() { }
        public VertexRef(Point3d point) { throw new NotImplementedException(); }
    }
}
