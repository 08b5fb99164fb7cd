// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): StatusBar.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class StatusBar
    {
        protected internal StatusBar() { }
        public void Update() { throw new NotImplementedException(); }
        public TrayItemCollection TrayItems => throw new NotImplementedException();
    }
}
