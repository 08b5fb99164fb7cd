// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class JigPromptOptions
    {
        private KeywordCollection keywords;
        internal string Message;
        protected internal JigPromptOptions() { }
        public bool AppendKeywordsToMessage { get; set; }
        public CursorType Cursor { get; set; }
        public KeywordCollection Keywords => keywords ?? (keywords = new KeywordCollection());
        public UserInputControls UserInputControls { get; set; }
    }
}
