// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItem.
// A bubble window is printed on the command line.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItem
    {
        public TrayItem() { }
        public event StatusBarMouseDownEventHandler MouseDown;
        public void ShowBubbleWindow(TrayItemBubbleWindow bubble) =>
            CommandLine.Write("\n[Bubble] " + bubble.Title + ": " + bubble.Text +
                (string.IsNullOrEmpty(bubble.HyperText) ? "" : " (" + bubble.HyperText + ": " + bubble.HyperLink + ")") + "\n");
        public bool Visible { get; set; }
        public Icon Icon { get; set; }
        public string ToolTipText { get; set; }
    }
}
