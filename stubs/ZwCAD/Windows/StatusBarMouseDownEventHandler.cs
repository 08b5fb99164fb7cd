// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): StatusBarMouseDownEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public delegate void StatusBarMouseDownEventHandler(object sender, StatusBarMouseDownEventArgs e);
}
