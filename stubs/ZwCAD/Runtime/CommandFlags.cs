// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): CommandFlags.
// The values are bit flags as in the CAD's API.

namespace ZwSoft.ZwCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, UsePickSet = 2, Redraw = 4 }
}
