// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LinetypeTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class LinetypeTableRecord : SymbolTableRecord
    {
        protected internal LinetypeTableRecord() { }
        internal override string DxfName => "LTYPE";
    }
}
