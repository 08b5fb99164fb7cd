// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): DrawJig.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public abstract partial class DrawJig : Jig
    {
        protected internal DrawJig() { }
        protected abstract bool WorldDraw(WorldDraw draw);
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        internal SamplerStatus Sample(JigPrompts prompts) => Sampler(prompts);
        internal bool Draw(WorldDraw draw) => WorldDraw(draw);
    }
}
