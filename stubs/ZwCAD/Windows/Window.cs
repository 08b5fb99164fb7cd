// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): Window.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class Window
    {
        protected internal Window() { }
        public IntPtr Handle => throw new NotImplementedException();
    }
}
