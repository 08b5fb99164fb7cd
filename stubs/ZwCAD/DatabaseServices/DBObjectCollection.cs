// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBObjectCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A list of objects; disposing it leaves the objects alone.</summary>
    public partial class DBObjectCollection : DisposableWrapper, IEnumerable
    {
        private readonly List<DBObject> items = new List<DBObject>();
        public int Add(DBObject value) { items.Add(value); return items.Count - 1; }
        public DBObjectCollection() { }
        public DbObjectCollectionEnumerator GetEnumerator() { return new DbObjectCollectionEnumerator(items); }
        public DBObject this[int index] { get => items[index]; set => items[index] = value; }
        public bool Contains(DBObject value) { return items.Contains(value); }
        public void Insert(int index, DBObject value) { items.Insert(index, value); }
        public void Remove(DBObject value) { items.Remove(value); }
        public int Count => items.Count;
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
