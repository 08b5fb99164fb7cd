// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Windows): TrayItemCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Windows
{
    public partial class TrayItemCollection
    {
        internal readonly List<TrayItem> Items = new List<TrayItem>();
        protected internal TrayItemCollection() { }
        public int Add(TrayItem value)
        {
            Items.Add(value);
            return Items.Count - 1;
        }
        public void Remove(TrayItem value) => Items.Remove(value);
    }
}
