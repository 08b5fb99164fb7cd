// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Vertex.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public abstract partial class Vertex : Entity
    {
    }
}
