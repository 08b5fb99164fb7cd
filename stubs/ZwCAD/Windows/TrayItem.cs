// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItem.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItem
    {
        public TrayItem() { }
        public event StatusBarMouseDownEventHandler MouseDown;
        public void ShowBubbleWindow(TrayItemBubbleWindow bubble) { throw new NotImplementedException(); }
        public bool Visible { get; set; }
        public Icon Icon { get; set; }
        public string ToolTipText { get; set; }
    }
}
