// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Xrecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Xrecord : DBObject
    {
        public Xrecord() { }
        internal override string DxfName => "XRECORD";
        public ResultBuffer Data { get; set; }
    }
}
