// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DimStyleTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DimStyleTable : SymbolTable
    {
        protected internal DimStyleTable() { }
    }
}
