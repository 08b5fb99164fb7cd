// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Cell.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Cell
    {
        protected internal Cell() { }
        public CellAlignment? Alignment { get; set; }
        public double? TextHeight { get; set; }
        public string TextString { get; set; }
    }
}
