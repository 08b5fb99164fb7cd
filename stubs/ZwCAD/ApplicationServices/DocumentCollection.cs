// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class DocumentCollection : IEnumerable
    {
        protected internal DocumentCollection() { }
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public Task ExecuteInCommandContextAsync(Func<object, Task> callback, object data) { throw new NotImplementedException(); }
        public Document MdiActiveDocument { get; set; }
    }
}
