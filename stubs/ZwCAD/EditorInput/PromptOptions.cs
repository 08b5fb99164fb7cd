// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class PromptOptions
    {
        private KeywordCollection keywords;
        protected internal PromptOptions() { }
        public bool AppendKeywordsToMessage { get; set; }
        public KeywordCollection Keywords => keywords ?? (keywords = new KeywordCollection());
        public string Message { get; set; }
    }
}
