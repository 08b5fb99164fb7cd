// Stand-in for the ZwCAD .NET API: the typed enumerators of its collections.
namespace ZwSoft.ZwCAD.Runtime
{
    /// <summary>Walks a snapshot of a collection's items.</summary>
    public class ItemEnumerator<T> : IEnumerator<T>
    {
        private readonly IList<T> items;
        private int i = -1;
        public ItemEnumerator(IEnumerable<T> source) { items = source.ToList(); }
        public T Current => items[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() { i = -1; }
        public void Dispose() { }
    }
}
namespace ZwSoft.ZwCAD.DatabaseServices
{
    public class BlockTableRecordEnumerator : ItemEnumerator<ObjectId> { public BlockTableRecordEnumerator(IEnumerable<ObjectId> s) : base(s) { } }
    public class SymbolTableEnumerator : ItemEnumerator<ObjectId> { public SymbolTableEnumerator(IEnumerable<ObjectId> s) : base(s) { } }
    public class DbObjectCollectionEnumerator : ItemEnumerator<DBObject> { public DbObjectCollectionEnumerator(IEnumerable<DBObject> s) : base(s) { } }
    public class ObjectIdCollectionEnumerator : ItemEnumerator<ObjectId> { public ObjectIdCollectionEnumerator(IEnumerable<ObjectId> s) : base(s) { } }
}
namespace ZwSoft.ZwCAD.Geometry
{
    public class Point3dCollectionEnumerator : ItemEnumerator<Point3d> { public Point3dCollectionEnumerator(IEnumerable<Point3d> s) : base(s) { } }
    public class Point2dCollectionEnumerator : ItemEnumerator<Point2d> { public Point2dCollectionEnumerator(IEnumerable<Point2d> s) : base(s) { } }
}
