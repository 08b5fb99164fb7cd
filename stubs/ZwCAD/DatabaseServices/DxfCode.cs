// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DxfCode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public enum DxfCode { BlockName, ExtendedDataAsciiString, ExtendedDataInteger16, ExtendedDataReal, ExtendedDataRegAppName, ExtendedDataXCoordinate, LayerName, LayoutName, Start }
}
