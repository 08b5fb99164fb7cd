// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptIntegerOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptIntegerOptions : PromptNumericalOptions
    {
        protected internal PromptIntegerOptions() { }
        public PromptIntegerOptions(string message) { throw new NotImplementedException(); }
        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; }
        public int UpperLimit { get; set; }
    }
}
