// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Mline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Mline : Entity
    {
        internal override string DxfName => "MLINE";
        protected internal Mline() { }
        public Point3d VertexAt(int index) { throw new NotImplementedException(); }
        public int NumberOfVertices => throw new NotImplementedException();
    }
}
