// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): RXClass.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class RXClass : RXObject
    {
        protected internal RXClass() { }
        public string DxfName => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
    }
}
