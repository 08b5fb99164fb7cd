// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentLock.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class DocumentLock : IDisposable
    {
        protected internal DocumentLock() { }
        public void Dispose() { }
    }
}
