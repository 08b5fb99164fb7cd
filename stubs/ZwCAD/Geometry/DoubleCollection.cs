// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): DoubleCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class DoubleCollection
    {
        private readonly List<double> items;
        public DoubleCollection() { items = new List<double>(); }
        public DoubleCollection(int capacity) { items = new List<double>(capacity); }
        public double this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(double value) { items.Add(value); return items.Count - 1; }
        public void Insert(int index, double value) { items.Insert(index, value); }
        public int Count => items.Count;
        public bool Contains(double value) => items.Contains(value);
        public double[] ToArray() => items.ToArray();

        internal DoubleCollection(IEnumerable<double> value) { items = value.ToList(); }
        /// <summary>The live list of values.</summary>
        internal List<double> Items => items;
    }
}
