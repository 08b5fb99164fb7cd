// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BlockTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BlockTable : SymbolTable
    {
        protected internal BlockTable() { }
    }
}
