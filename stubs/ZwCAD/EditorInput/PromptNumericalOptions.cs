// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptNumericalOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class PromptNumericalOptions : PromptOptions
    {
        protected internal PromptNumericalOptions() { }
        public bool AllowNegative { get; set; } = true;
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool UseDefaultValue { get; set; }
    }
}
