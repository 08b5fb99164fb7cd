// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): TransientManager.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public partial class TransientManager
    {
        protected internal TransientManager() { }
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers) { throw new NotImplementedException(); }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) { throw new NotImplementedException(); }
        public void UpdateTransient(Drawable drawable, IntegerCollection viewportNumbers) { throw new NotImplementedException(); }
        public static TransientManager CurrentTransientManager => throw new NotImplementedException();
    }
}
