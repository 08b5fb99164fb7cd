// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BooleanOperationType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum BooleanOperationType { BoolIntersect, BoolSubtract, BoolUnite }
}
