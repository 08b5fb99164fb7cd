// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Curve2dCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Curve2dCollection : IEnumerable
    {
        protected internal Curve2dCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
