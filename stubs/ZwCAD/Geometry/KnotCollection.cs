// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): KnotCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class KnotCollection : IEnumerable
    {
        private readonly List<double> items = new List<double>();
        protected internal KnotCollection() { }
        internal KnotCollection(IEnumerable<double> knots, double tolerance) { items.AddRange(knots); Tolerance = tolerance; }
        /// <summary>Yields the knots as doubles.</summary>
        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
        public double Tolerance { get; }
        public int Count => items.Count;
        internal double this[int index] => items[index];
    }
}
