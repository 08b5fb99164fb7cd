// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): StatusBar.
// The text host has no status bar to redraw.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class StatusBar
    {
        protected internal StatusBar() { }
        public void Update() { }
        public TrayItemCollection TrayItems { get; } = new TrayItemCollection();
    }
}
