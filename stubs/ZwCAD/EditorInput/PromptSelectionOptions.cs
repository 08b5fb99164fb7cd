// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptSelectionOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptSelectionOptions
    {
        private KeywordCollection keywords;
        public PromptSelectionOptions() { }
        public event SelectionTextInputEventHandler KeywordInput;
        public bool SingleOnly { get; set; }
        public KeywordCollection Keywords => keywords ?? (keywords = new KeywordCollection());
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
        /// <summary>A keyword typed at the selection prompt goes to the handlers (which may throw to end the prompt).</summary>
        internal void OnKeyword(string globalName) => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs { Input = globalName });
    }
}
