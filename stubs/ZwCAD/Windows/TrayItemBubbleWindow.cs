// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemBubbleWindow.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItemBubbleWindow
    {
        public TrayItemBubbleWindow() { }
        public event TrayItemBubbleWindowClosedEventHandler Closed;
        public IconType IconType { get; set; }
        public string HyperLink { get; set; }
        public string HyperText { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
    }
}
