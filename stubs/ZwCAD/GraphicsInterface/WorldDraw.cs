// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): WorldDraw.
// What jigs draw through; the text host draws nothing.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class WorldDraw
    {
        protected internal WorldDraw() { }
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }
}
