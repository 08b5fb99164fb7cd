// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows.Data): DataItemCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows.Data
{
    public partial class DataItemCollection : IEnumerable
    {
        protected internal DataItemCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
    }
}
