// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): Drawable.
// Entities override Bounds; a drawable without extents has none.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class Drawable : RXObject
    {
        protected internal Drawable() { }
        public virtual Extents3d? Bounds => null;
    }
}
