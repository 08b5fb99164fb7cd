// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptDoubleResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptDoubleResult : PromptResult
    {
        protected internal PromptDoubleResult() { }
        public double Value { get; internal set; }
    }
}
