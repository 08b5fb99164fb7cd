// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ObjectEventArgs : System.EventArgs
    {
        private readonly DBObject obj;
        protected internal ObjectEventArgs() { }
        internal ObjectEventArgs(DBObject obj) { this.obj = obj; }
        public DBObject DBObject => obj;
    }
}
