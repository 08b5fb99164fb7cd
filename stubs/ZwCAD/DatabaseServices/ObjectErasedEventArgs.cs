// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectErasedEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ObjectErasedEventArgs : System.EventArgs
    {
        protected internal ObjectErasedEventArgs() { }
    }
}
