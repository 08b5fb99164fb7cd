// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): KnotCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class KnotCollection : IEnumerable
    {
        protected internal KnotCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public double Tolerance => throw new NotImplementedException();
        public int Count => throw new NotImplementedException();
    }
}
