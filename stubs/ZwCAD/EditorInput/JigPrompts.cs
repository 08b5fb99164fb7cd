// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPrompts.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class JigPrompts
    {
        protected internal JigPrompts() { }
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options) { throw new NotImplementedException(); }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options) { throw new NotImplementedException(); }
    }
}
