// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): RowsCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class RowsCollection
    {
        protected internal RowsCollection() { }
        public Row this[int index] { get => throw new NotImplementedException(); }
    }
}
