// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBObjectCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBObjectCollection : RXObject, IEnumerable
    {
        public int Add(DBObject value) { throw new NotImplementedException(); }
        public DBObjectCollection() { }
        public DbObjectCollectionEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public DBObject this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Contains(DBObject value) { throw new NotImplementedException(); }
        public void Insert(int index, DBObject value) { throw new NotImplementedException(); }
        public void Remove(DBObject value) { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
