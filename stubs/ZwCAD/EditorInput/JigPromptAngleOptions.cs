// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptAngleOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        protected internal JigPromptAngleOptions() { }
        public JigPromptAngleOptions(string message) { Message = message; }
    }
}
