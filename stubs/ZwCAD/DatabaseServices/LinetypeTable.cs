// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LinetypeTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class LinetypeTable : SymbolTable
    {
        protected internal LinetypeTable() { }
    }
}
