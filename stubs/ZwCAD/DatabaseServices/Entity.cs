// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Entity.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Entity : DBObject
    {
        protected internal Entity() { }
        public Plane GetPlane() { throw new NotImplementedException(); }
        public virtual Entity GetTransformedCopy(Matrix3d transform) { throw new NotImplementedException(); }
        public virtual void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
        public void Explode(DBObjectCollection entitySet) { throw new NotImplementedException(); }
        public void Highlight() { throw new NotImplementedException(); }
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) { throw new NotImplementedException(); }
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) { throw new NotImplementedException(); }
        public void JoinEntities(Entity[] otherEntities) { throw new NotImplementedException(); }
        public void JoinEntity(Entity secondaryEntity) { throw new NotImplementedException(); }
        public void SetDatabaseDefaults() { throw new NotImplementedException(); }
        public void SetDatabaseDefaults(Database sourceDatabase) { throw new NotImplementedException(); }
        public void SetPropertiesFrom(Entity entity) { throw new NotImplementedException(); }
        public void Unhighlight() { throw new NotImplementedException(); }
        public bool Visible { get; set; }
        public Color Color { get; set; }
        public double LinetypeScale { get; set; }
        public Extents3d GeometricExtents => throw new NotImplementedException();
        public int ColorIndex { get; set; }
        public LineWeight LineWeight { get; set; }
        public ObjectId LayerId { get; set; }
        public string Layer { get; set; }
        public string Linetype { get; set; }
    }
}
