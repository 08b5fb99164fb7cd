// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ColumnsCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ColumnsCollection
    {
        protected internal ColumnsCollection() { }
        public Column this[int index] { get => throw new NotImplementedException(); }
    }
}
