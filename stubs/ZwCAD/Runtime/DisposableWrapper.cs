// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): DisposableWrapper.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public abstract partial class DisposableWrapper : IDisposable
    {
        private static long lastPtr;
        internal IntPtr unmanaged;
        internal bool disposed;
        protected internal DisposableWrapper() { }
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            DeleteUnmanagedObject();
        }
        /// <summary>What Dispose does beyond marking the wrapper disposed (a transaction rolls back).</summary>
        protected internal virtual void DeleteUnmanagedObject() { }
        /// <summary>A number unique to this wrapper, standing in for the native pointer.</summary>
        public IntPtr UnmanagedObject
        {
            get
            {
                if (unmanaged == IntPtr.Zero) unmanaged = new IntPtr(System.Threading.Interlocked.Increment(ref lastPtr));
                return unmanaged;
            }
        }
    }
}
