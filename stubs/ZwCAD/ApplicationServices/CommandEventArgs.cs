// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): CommandEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class CommandEventArgs : System.EventArgs
    {
        protected internal CommandEventArgs() { }
        internal CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }
}
