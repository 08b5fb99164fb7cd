// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DxfCode.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>DXF group codes, with the CAD's numbers.</summary>
    public enum DxfCode { Start = 0, BlockName = 2, LayerName = 8, LayoutName = 410, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataXCoordinate = 1010, ExtendedDataReal = 1040, ExtendedDataInteger16 = 1070 }
}
