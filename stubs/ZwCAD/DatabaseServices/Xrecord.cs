// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Xrecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Xrecord : DBObject
    {
        public Xrecord() { }
        public ResultBuffer Data { get; set; }
    }
}
