// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Column.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Column
    {
        protected internal Column() { }
        public double Width { get; set; }
    }
}
