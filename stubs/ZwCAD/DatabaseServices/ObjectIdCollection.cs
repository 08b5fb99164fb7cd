// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectIdCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ObjectIdCollection : DisposableWrapper, IEnumerable
    {
        /// <summary>
        /// A plain list backs it: Add returns the new index, Remove drops the first equal id.
        /// </summary>
        private readonly List<ObjectId> items = new List<ObjectId>();
        public int Add(ObjectId value) { items.Add(value); return items.Count - 1; }
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { items.AddRange(ids); }
        public ObjectIdCollectionEnumerator GetEnumerator() { return new ObjectIdCollectionEnumerator(items); }
        public ObjectId this[int index] { get => items[index]; set => items[index] = value; }
        public bool Contains(ObjectId value) { return items.Contains(value); }
        public void Remove(ObjectId value) { items.Remove(value); }
        public void Clear() { items.Clear(); }
        public int Count => items.Count;
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
