// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptSelectionOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptSelectionOptions
    {
        public PromptSelectionOptions() { }
        public event SelectionTextInputEventHandler KeywordInput;
        public bool SingleOnly { get; set; }
        public KeywordCollection Keywords => throw new NotImplementedException();
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
    }
}
