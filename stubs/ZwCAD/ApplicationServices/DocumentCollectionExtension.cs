// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): DocumentCollectionExtension.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public static partial class DocumentCollectionExtension
    {
        public static Document Open(this DocumentCollection docCol, string fileName, bool forReadOnly) { throw new NotImplementedException(); }
    }
}
