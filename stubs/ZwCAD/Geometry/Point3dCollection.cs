// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point3dCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>A list of points; Contains, IndexOf and Remove compare within the global tolerance.</summary>
    public partial class Point3dCollection : IEnumerable, IDisposable
    {
        private readonly List<Point3d> items = new List<Point3d>();
        public int Add(Point3d value) { items.Add(value); return items.Count - 1; }
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] value) { items.AddRange(value); }
        public Point3dCollectionEnumerator GetEnumerator() => new Point3dCollectionEnumerator(items);
        public Point3d this[int index] { get => items[index]; set => items[index] = value; }
        public bool Contains(Point3d value) => IndexOf(value) >= 0;
        public int IndexOf(Point3d value) => items.FindIndex(p => p == value);
        public void Insert(int index, Point3d value) { items.Insert(index, value); }
        public void Remove(Point3d value) { int i = IndexOf(value); if (i >= 0) items.RemoveAt(i); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public int Count => items.Count;
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }

        internal Point3dCollection(IEnumerable<Point3d> value) { items.AddRange(value); }
        /// <summary>The live list of points.</summary>
        internal List<Point3d> Items => items;
        internal void Clear() { items.Clear(); }
    }
}
