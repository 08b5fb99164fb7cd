// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemBubbleWindowCloseReason.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public enum TrayItemBubbleWindowCloseReason { DocumentDeactivated }
}
