// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DynamicBlockReferencePropertyCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DynamicBlockReferencePropertyCollection : IEnumerable
    {
        protected internal DynamicBlockReferencePropertyCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
