// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): RegAppTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class RegAppTable : SymbolTable
    {
        protected internal RegAppTable() { }
    }
}
