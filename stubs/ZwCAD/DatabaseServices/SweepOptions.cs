// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SweepOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class SweepOptions
    {
        public SweepOptions() { }
    }
}
