// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Entity2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class Entity2d : DisposableWrapper
    {
    }
}
