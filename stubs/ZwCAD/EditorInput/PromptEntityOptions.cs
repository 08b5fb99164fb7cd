// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptEntityOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptEntityOptions : PromptOptions
    {
        protected internal PromptEntityOptions() { }
        public PromptEntityOptions(string message) { throw new NotImplementedException(); }
        public void AddAllowedClass(Type type, bool exactMatch) { throw new NotImplementedException(); }
        public void SetRejectMessage(string message) { throw new NotImplementedException(); }
    }
}
