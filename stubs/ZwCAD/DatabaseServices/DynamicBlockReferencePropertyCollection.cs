// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DynamicBlockReferencePropertyCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>Always empty: the stand-in has no dynamic blocks.</summary>
    public partial class DynamicBlockReferencePropertyCollection : IEnumerable
    {
        protected internal DynamicBlockReferencePropertyCollection() { }
        public IEnumerator GetEnumerator() { return Enumerable.Empty<DynamicBlockReferenceProperty>().GetEnumerator(); }
    }
}
