// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): CellAlignment.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum CellAlignment { MiddleCenter, MiddleLeft, MiddleRight }
}
