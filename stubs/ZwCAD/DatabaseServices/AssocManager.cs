// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AssocManager.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AssocManager
    {
        protected internal AssocManager() { }
        public static bool EvaluateTopLevelNetwork(Database database, AssocEvaluationCallback callback, int callbackOrder) { throw new NotImplementedException(); }
    }
}
