// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Row.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Row
    {
        protected internal Row() { }
        public double Height { get; set; }
    }
}
