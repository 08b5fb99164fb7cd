// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): CommandFlags.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public enum CommandFlags { Modal, Redraw, UsePickSet }
}
