// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItemCollection
    {
        protected internal TrayItemCollection() { }
        public int Add(TrayItem value) { throw new NotImplementedException(); }
        public void Remove(TrayItem value) { throw new NotImplementedException(); }
    }
}
