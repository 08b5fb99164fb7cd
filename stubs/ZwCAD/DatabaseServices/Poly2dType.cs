// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Poly2dType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum Poly2dType { SimplePoly }
}
