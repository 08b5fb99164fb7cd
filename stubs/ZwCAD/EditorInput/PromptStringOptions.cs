// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptStringOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptStringOptions : PromptOptions
    {
        protected internal PromptStringOptions() { }
        public PromptStringOptions(string message) { Message = message; }
        public bool AllowSpaces { get; set; }
        public bool UseDefaultValue { get; set; }
        public string DefaultValue { get; set; }
    }
}
