// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): Window.
// The CAD's main window: the text host has none, so its handle is zero.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class Window
    {
        protected internal Window() { }
        public IntPtr Handle => IntPtr.Zero;
    }
}
