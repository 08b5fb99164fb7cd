// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptNestedEntityResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptNestedEntityResult : PromptEntityResult
    {
        protected internal PromptNestedEntityResult() { }
    }
}
