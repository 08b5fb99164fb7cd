// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.GraphicsInterface): TransientManager.
// Keeps the transients it is given (nothing is shown): Transients can be counted.

namespace ZwSoft.ZwCAD.GraphicsInterface
{
    public partial class TransientManager
    {
        private static readonly TransientManager current = new TransientManager();
        internal readonly List<Drawable> Transients = new List<Drawable>();
        protected internal TransientManager() { }
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            Transients.Add(drawable);
            return true;
        }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => Transients.Remove(drawable);
        public void UpdateTransient(Drawable drawable, IntegerCollection viewportNumbers) { }
        public static TransientManager CurrentTransientManager => current;
    }
}
