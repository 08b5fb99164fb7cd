// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): Geometry.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public abstract partial class Geometry
    {
        protected internal Geometry() { }
        public virtual bool Draw(Drawable value) { throw new NotImplementedException(); }
        public virtual bool PopModelTransform() { throw new NotImplementedException(); }
        public virtual bool PushModelTransform(Matrix3d matrix) { throw new NotImplementedException(); }
    }
}
