// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): PlotSettingsValidator.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class PlotSettingsValidator
    {
        protected internal PlotSettingsValidator() { }
        public StringCollection GetPlotDeviceList() { throw new NotImplementedException(); }
        public StringCollection GetPlotStyleSheetList() { throw new NotImplementedException(); }
        public static PlotSettingsValidator Current => throw new NotImplementedException();
    }
}
