// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Layout.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Layout : DBObject
    {
        protected internal Layout() { }
        internal override string DxfName => "LAYOUT";
        public int TabOrder { get; set; }
        public string LayoutName { get; set; }
    }
}
