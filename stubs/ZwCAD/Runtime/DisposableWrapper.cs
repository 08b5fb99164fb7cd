// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): DisposableWrapper.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public abstract partial class DisposableWrapper : IDisposable
    {
        protected internal DisposableWrapper() { }
        public void Dispose() { throw new NotImplementedException(); }
        public IntPtr UnmanagedObject => throw new NotImplementedException();
    }
}
