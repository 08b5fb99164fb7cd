// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptPointOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class JigPromptPointOptions : JigPromptGeometryOptions
    {
        protected internal JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) { Message = message; }
    }
}
