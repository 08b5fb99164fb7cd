// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AssocEvaluationCallback.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AssocEvaluationCallback
    {
    }
}
