// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): RXObject.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public abstract partial class RXObject : DisposableWrapper
    {
        protected internal RXObject() { }
        /// <summary>A shallow copy, a wrapper of its own (not disposed, own pointer).</summary>
        public virtual object Clone()
        {
            var c = (RXObject)MemberwiseClone();
            c.unmanaged = IntPtr.Zero;
            c.disposed = false;
            return c;
        }
    }
}
