// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): WorldGeometry.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public partial class WorldGeometry : Geometry
    {
        protected internal WorldGeometry() { }
    }
}
