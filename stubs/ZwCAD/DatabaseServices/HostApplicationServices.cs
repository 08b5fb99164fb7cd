// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HostApplicationServices.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        protected internal HostApplicationServices() { }
        public virtual string FindFile(string fileName, Database database, FindFileHint hint) { throw new NotImplementedException(); }
        public static Database WorkingDatabase { get; set; }
        public static HostApplicationServices Current => throw new NotImplementedException();
    }
}
