// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HatchLoopTypes.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum HatchLoopTypes { Default, External, Outermost, Polyline }
}
