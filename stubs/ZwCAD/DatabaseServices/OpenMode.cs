// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): OpenMode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }
}
