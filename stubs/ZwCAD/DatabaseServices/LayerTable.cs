// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LayerTable.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class LayerTable : SymbolTable
    {
        protected internal LayerTable() { }
    }
}
