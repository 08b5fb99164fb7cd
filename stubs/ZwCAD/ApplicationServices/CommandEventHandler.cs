// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): CommandEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
}
