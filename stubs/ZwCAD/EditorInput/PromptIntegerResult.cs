// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptIntegerResult.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptIntegerResult : PromptResult
    {
        protected internal PromptIntegerResult() { }
        public int Value { get; internal set; }
    }
}
