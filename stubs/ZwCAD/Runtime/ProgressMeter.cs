// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): ProgressMeter.
// The CAD shows a bar in its status line; the text host shows nothing.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class ProgressMeter
    {
        public ProgressMeter() { }
        public void MeterProgress() { }
        public void SetLimit(int max) { }
        public void Start() { }
        public void Start(string displayString) { }
        public void Stop() { }
    }
}
