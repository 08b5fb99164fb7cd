// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): PromptEntityOptions.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type Type, bool Exact)> Allowed = new List<(Type, bool)>();
        internal string RejectMessage;
        protected internal PromptEntityOptions() { }
        public PromptEntityOptions(string message) { Message = message; }
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));
        public void SetRejectMessage(string message) { RejectMessage = message; }

        /// <summary>Whether an entity of this type may be picked (any type when no class was allowed).</summary>
        internal bool Allows(Type t) => Allowed.Count == 0 || Allowed.Any(a => a.Exact ? t == a.Type : a.Type.IsAssignableFrom(t));
    }
}
