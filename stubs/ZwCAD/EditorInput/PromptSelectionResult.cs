// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptSelectionResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptSelectionResult
    {
        protected internal PromptSelectionResult() { }
        public SelectionSet Value => throw new NotImplementedException();
    }
}
