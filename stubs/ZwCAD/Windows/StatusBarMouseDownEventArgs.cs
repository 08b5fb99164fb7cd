// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): StatusBarMouseDownEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class StatusBarMouseDownEventArgs : EventArgs
    {
    }
}
