// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptSelectionResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptSelectionResult : PromptResult
    {
        protected internal PromptSelectionResult() { }
        public SelectionSet Value { get; internal set; }
    }
}
