// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectEventHandler.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
}
