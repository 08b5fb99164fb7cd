// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BlockReference.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        protected internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { throw new NotImplementedException(); }
        public AttributeCollection AttributeCollection => throw new NotImplementedException();
        public bool IsDynamicBlock => throw new NotImplementedException();
        public double Rotation { get; set; }
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => throw new NotImplementedException();
        public Matrix3d BlockTransform { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public ObjectId DynamicBlockTableRecord => throw new NotImplementedException();
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; }
        public string Name => throw new NotImplementedException();
    }
}
