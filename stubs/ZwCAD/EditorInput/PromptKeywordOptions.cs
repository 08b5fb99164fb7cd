// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptKeywordOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptKeywordOptions : PromptOptions
    {
        protected internal PromptKeywordOptions() { }
        public PromptKeywordOptions(string message) { Message = message; }
        public bool AllowNone { get; set; }
    }
}
