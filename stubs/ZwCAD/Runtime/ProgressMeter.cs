// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): ProgressMeter.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class ProgressMeter
    {
        protected internal ProgressMeter() { }
        public void MeterProgress() { throw new NotImplementedException(); }
        public void SetLimit(int max) { throw new NotImplementedException(); }
        public void Start() { throw new NotImplementedException(); }
        public void Start(string displayString) { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
    }
}
