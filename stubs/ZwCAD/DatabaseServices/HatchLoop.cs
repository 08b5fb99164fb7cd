// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HatchLoop.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class HatchLoop
    {
        protected internal HatchLoop() { }
        public bool IsPolyline => throw new NotImplementedException();
        public BulgeVertexCollection Polyline => throw new NotImplementedException();
        public Curve2dCollection Curves => throw new NotImplementedException();
    }
}
