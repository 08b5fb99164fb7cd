// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows.Data): UIBindings.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows.Data
{
    public partial class UIBindings
    {
        protected internal UIBindings() { }
        public DataCollections Collections => throw new NotImplementedException();
    }
}
