// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Table.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Table : BlockReference
    {
        internal override string DxfName => "ACAD_TABLE";
        public Table() { }
        /// <summary>
        /// Layout, row height, sizing and the cell, row and column collections throw
        /// NotImplementedException here, unlike ZwCAD, which carries them out.
        /// </summary>
        public void GenerateLayout() { throw new NotImplementedException(); }
        public void SetRowHeight(double height) { throw new NotImplementedException(); }
        public void SetSize(int rows, int columns) { throw new NotImplementedException(); }
        public CellRange Cells => throw new NotImplementedException();
        public ColumnsCollection Columns => throw new NotImplementedException();
        public ObjectId TableStyle { get; set; }
        public RowsCollection Rows => throw new NotImplementedException();
    }
}
