// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HostApplicationServices.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        private static Database working;
        private static readonly HostApplicationServices current = new HostApplicationServices();
        protected internal HostApplicationServices() { }
        public virtual string FindFile(string fileName, Database database, FindFileHint hint) { throw new NotImplementedException(); }
        /// <summary>The drawing commands work on; the host sets it to its document's, else a new default drawing.</summary>
        public static Database WorkingDatabase
        {
            get { return working ?? (working = new Database(true, true)); }
            set { working = value; }
        }
        public static HostApplicationServices Current => current;
    }
}
