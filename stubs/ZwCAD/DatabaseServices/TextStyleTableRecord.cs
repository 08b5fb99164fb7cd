// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TextStyleTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        public TextStyleTableRecord() { }
        internal override string DxfName => "STYLE";
        public FontDescriptor Font { get; set; }
        public string FileName { get; set; }
    }
}
