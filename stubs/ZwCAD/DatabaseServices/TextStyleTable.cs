// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TextStyleTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class TextStyleTable : SymbolTable
    {
        protected internal TextStyleTable() { }
    }
}
