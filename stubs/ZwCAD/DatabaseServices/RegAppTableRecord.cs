// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): RegAppTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord() { }
        internal override string DxfName => "APPID";
    }
}
