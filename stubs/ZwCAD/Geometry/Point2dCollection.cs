// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point2dCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Point2dCollection : IEnumerable
    {
        private readonly List<Point2d> items = new List<Point2d>();
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] value) { items.AddRange(value); }
        public Point2dCollectionEnumerator GetEnumerator() => new Point2dCollectionEnumerator(items);
        public Point2d this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(Point2d value) { items.Add(value); return items.Count - 1; }
        public int Count => items.Count;
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal Point2dCollection(IEnumerable<Point2d> value) { items.AddRange(value); }
        /// <summary>The live list of points.</summary>
        internal List<Point2d> Items => items;
    }
}
