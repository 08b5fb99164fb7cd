// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): CellRange.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class CellRange
    {
        protected internal CellRange() { }
        public Cell this[int row, int column] { get => throw new NotImplementedException(); }
    }
}
