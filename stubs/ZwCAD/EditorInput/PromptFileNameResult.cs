// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptFileNameResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptFileNameResult : PromptResult
    {
        protected internal PromptFileNameResult() { }
    }
}
