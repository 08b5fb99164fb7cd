// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentCollectionEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class DocumentCollectionEventArgs : System.EventArgs
    {
        protected internal DocumentCollectionEventArgs() { }
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
}
