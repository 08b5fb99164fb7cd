// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DwgVersion.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum DwgVersion {  }
}
