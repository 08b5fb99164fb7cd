// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): IntegerCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class IntegerCollection
    {
        public IntegerCollection() { }
        /// <summary>The live list of values.</summary>
        internal List<int> Items { get; } = new List<int>();
    }
}
