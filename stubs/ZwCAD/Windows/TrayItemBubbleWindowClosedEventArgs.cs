// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemBubbleWindowClosedEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItemBubbleWindowClosedEventArgs : System.EventArgs
    {
        protected internal TrayItemBubbleWindowClosedEventArgs() { }
        public TrayItemBubbleWindowCloseReason CloseReason => throw new NotImplementedException();
    }
}
