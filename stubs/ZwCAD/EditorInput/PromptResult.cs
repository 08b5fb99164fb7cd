// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptResult
    {
        protected internal PromptResult() { }
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    }
}
