// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DimStyleTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DimStyleTableRecord : SymbolTableRecord
    {
        protected internal DimStyleTableRecord() { }
        internal override string DxfName => "DIMSTYLE";
    }
}
