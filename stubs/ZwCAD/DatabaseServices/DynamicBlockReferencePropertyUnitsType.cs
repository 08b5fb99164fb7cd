// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DynamicBlockReferencePropertyUnitsType.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum DynamicBlockReferencePropertyUnitsType { Angular, NoUnits }
}
