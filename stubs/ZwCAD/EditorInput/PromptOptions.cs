// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class PromptOptions
    {
        protected internal PromptOptions() { }
        public bool AppendKeywordsToMessage { get; set; }
        public KeywordCollection Keywords => throw new NotImplementedException();
        public string Message { get; set; }
    }
}
