// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): RXObject.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public abstract partial class RXObject : DisposableWrapper
    {
        protected internal RXObject() { }
        public virtual object Clone() { throw new NotImplementedException(); }
    }
}
