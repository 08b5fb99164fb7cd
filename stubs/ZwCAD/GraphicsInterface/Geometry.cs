// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): Geometry.
// The text host draws nothing: drawing succeeds without effect.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class Geometry
    {
        protected internal Geometry() { }
        public virtual bool Draw(Drawable value) => true;
        public virtual bool PopModelTransform() => true;
        public virtual bool PushModelTransform(Matrix3d matrix) => true;
    }
}
