// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): DoubleCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class DoubleCollection
    {
        public DoubleCollection() { }
        public DoubleCollection(int capacity) { throw new NotImplementedException(); }
        public double this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Add(double value) { throw new NotImplementedException(); }
        public void Insert(int index, double value) { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
    }
}
