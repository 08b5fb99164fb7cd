// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): FindFileHint.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum FindFileHint { Default }
}
