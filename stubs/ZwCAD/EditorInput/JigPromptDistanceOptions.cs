// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPromptDistanceOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class JigPromptDistanceOptions : JigPromptGeometryOptions
    {
        protected internal JigPromptDistanceOptions() { }
        public JigPromptDistanceOptions(string message) { Message = message; }
    }
}
