// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): Drawable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class Drawable : RXObject
    {
        protected internal Drawable() { }
        public virtual Extents3d? Bounds => throw new NotImplementedException();
    }
}
