// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Entity3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public abstract partial class Entity3d
    {
        protected internal Entity3d() { }
        public Entity3d GetProjectedEntity(Plane projectionPlane, Vector3d projectDirection) { throw new NotImplementedException(); }
    }
}
