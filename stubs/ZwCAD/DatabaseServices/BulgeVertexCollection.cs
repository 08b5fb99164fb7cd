// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BulgeVertexCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BulgeVertexCollection : IEnumerable
    {
        private readonly List<BulgeVertex> items = new List<BulgeVertex>();
        protected internal BulgeVertexCollection() { }
        internal BulgeVertexCollection(IEnumerable<BulgeVertex> items) { this.items.AddRange(items); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}
