// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): WorldDraw.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class WorldDraw
    {
        protected internal WorldDraw() { }
        public WorldGeometry Geometry => throw new NotImplementedException();
    }
}
