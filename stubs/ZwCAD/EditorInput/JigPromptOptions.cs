// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class JigPromptOptions
    {
        protected internal JigPromptOptions() { }
        public bool AppendKeywordsToMessage { get; set; }
        public CursorType Cursor { get; set; }
        public KeywordCollection Keywords => throw new NotImplementedException();
        public UserInputControls UserInputControls { get; set; }
    }
}
