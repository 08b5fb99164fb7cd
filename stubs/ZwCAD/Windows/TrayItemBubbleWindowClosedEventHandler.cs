// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemBubbleWindowClosedEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public delegate void TrayItemBubbleWindowClosedEventHandler(object sender, TrayItemBubbleWindowClosedEventArgs e);
}
