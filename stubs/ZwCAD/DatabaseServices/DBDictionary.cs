// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBDictionary.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBDictionary : DBObject, IEnumerable
    {
        public DBDictionary() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId this[string key] { get => throw new NotImplementedException(); }
        public bool Contains(string searchKey) { throw new NotImplementedException(); }
        public ObjectId GetAt(string entryName) { throw new NotImplementedException(); }
        public ObjectId SetAt(string searchKey, DBObject newValue) { throw new NotImplementedException(); }
        public void Remove(string key) { throw new NotImplementedException(); }
    }
}
