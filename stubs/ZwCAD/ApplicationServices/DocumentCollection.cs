// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentCollection.
// The drawings the host program has open (one).

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        protected internal DocumentCollection() { }
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();
        /// <summary>Runs the callback at once (the host has no other context than the command's).</summary>
        public Task ExecuteInCommandContextAsync(Func<object, Task> callback, object data) => callback(data);
        public Document MdiActiveDocument { get; set; }

        /// <summary>Opens a drawing in the host: it becomes the active document and its database the working one.</summary>
        internal Document Open(Database database, string name)
        {
            var doc = new Document(database, name);
            documents.Add(doc);
            MdiActiveDocument = doc;
            HostApplicationServices.WorkingDatabase = database;
            return doc;
        }

        internal void Close(Document doc)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            if (MdiActiveDocument == doc) MdiActiveDocument = documents.FirstOrDefault();
        }
    }
}
