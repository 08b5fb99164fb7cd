// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): IconType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public enum IconType { Information }
}
