// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Poly3dType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum Poly3dType { SimplePoly }
}
