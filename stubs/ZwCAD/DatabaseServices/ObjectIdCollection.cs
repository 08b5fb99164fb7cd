// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectIdCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ObjectIdCollection : RXObject, IEnumerable
    {
        public int Add(ObjectId value) { throw new NotImplementedException(); }
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { throw new NotImplementedException(); }
        public ObjectIdCollectionEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Contains(ObjectId value) { throw new NotImplementedException(); }
        public void Remove(ObjectId value) { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
