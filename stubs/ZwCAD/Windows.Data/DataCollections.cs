// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows.Data): DataCollections.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows.Data
{
    public partial class DataCollections
    {
        protected internal DataCollections() { }
        public DataItemCollection Blocks => throw new NotImplementedException();
        public DataItemCollection Layers => throw new NotImplementedException();
        public DataItemCollection TextStyles => throw new NotImplementedException();
    }
}
