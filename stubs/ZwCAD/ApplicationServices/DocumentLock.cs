// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentLock.
// The host runs one command at a time, so a lock guards nothing.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class DocumentLock : IDisposable
    {
        protected internal DocumentLock() { }
        public void Dispose() { }
    }
}
