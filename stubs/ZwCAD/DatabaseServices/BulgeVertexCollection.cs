// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BulgeVertexCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BulgeVertexCollection : IEnumerable
    {
        protected internal BulgeVertexCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
