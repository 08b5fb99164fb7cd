// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectErasedEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);
}
