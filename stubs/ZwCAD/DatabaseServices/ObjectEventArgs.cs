// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectEventArgs.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class ObjectEventArgs : System.EventArgs
    {
        protected internal ObjectEventArgs() { }
        public DBObject DBObject => throw new NotImplementedException();
    }
}
