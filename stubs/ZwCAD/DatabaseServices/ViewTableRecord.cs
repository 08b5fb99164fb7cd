// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ViewTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ViewTableRecord : SymbolTableRecord
    {
        public ViewTableRecord() { }
        internal override string DxfName => "VIEW";
        public double Height { get; set; }
        public double Width { get; set; }
        public Point2d CenterPoint { get; set; }
    }
}
