// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): JigPrompts.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    /// <summary>What a jig's Sampler reads its input through: one typed answer per call.</summary>
    public partial class JigPrompts
    {
        private readonly Editor editor;
        /// <summary>The answer the sampler got last; Editor.Drag returns it.</summary>
        internal PromptResult Last;
        protected internal JigPrompts() { }
        internal JigPrompts(Editor editor) { this.editor = editor; }
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            var r = editor.AskAngle(options.Message, options.Keywords, AllowsNone(options), true, false, 0, options.UseBasePoint, options.BasePoint);
            Last = r;
            return r;
        }
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var r = editor.AskPoint(options.Message, options.Keywords, AllowsNone(options), options.UseBasePoint, options.BasePoint);
            Last = r;
            return r;
        }
        private static bool AllowsNone(JigPromptOptions o) => (o.UserInputControls & UserInputControls.NullResponseAccepted) != 0;
    }
}
