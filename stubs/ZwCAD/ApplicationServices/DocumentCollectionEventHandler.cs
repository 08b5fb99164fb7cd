// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentCollectionEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
}
