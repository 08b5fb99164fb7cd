// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HatchLoopTypes.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Outermost = 16 }
}
