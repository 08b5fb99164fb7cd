// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DuplicateRecordCloning.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum DuplicateRecordCloning { Ignore, Replace }
}
