// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): BlockReference.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// An insert of a block: position, rotation about Z and scale factors, whose product is the
    /// BlockTransform; exploding gives copies of the block's entities moved by it.
    /// </summary>
    public partial class BlockReference : Entity
    {
        private Point3d position;
        private double rotation;
        private Scale3d scale = new Scale3d(1);
        private ObjectId block;
        // The attributes' ids; replaced, never changed in place.
        internal ObjectId[] attributeIds = new ObjectId[0];
        protected internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) : this() { this.position = position; block = blockTableRecord; }
        internal override string DxfName => "INSERT";
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public bool IsDynamicBlock => false;
        public double Rotation { get => rotation; set { Changing(); rotation = value; } }
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection();
        /// <summary>Displacement(Position) · Rotation(Rotation about Z) · Scaling(ScaleFactors); setting it takes those three back out.</summary>
        public Matrix3d BlockTransform
        {
            get { return Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * scale.GetMatrix(); }
            set
            {
                Vector3d x = value.Column(0), y = value.Column(1);
                double r = Math.Atan2(x.Y, x.X);
                Changing();
                position = Point3d.Origin + value.Translation;
                rotation = r < 0 ? r + 2 * Math.PI : r;
                scale = new Scale3d(x.Length, y.DotProduct(new Vector3d(-Math.Sin(r), Math.Cos(r), 0)), value.Column(2).Z);
            }
        }
        public ObjectId BlockTableRecord { get => block; set { Changing(); block = value; } }
        public ObjectId DynamicBlockTableRecord => block;
        public Point3d Position { get => position; set { Changing(); position = value; } }
        public Scale3d ScaleFactors { get => scale; set { Changing(); scale = value; } }
        public string Name => (block.Target as BlockTableRecord)?.Name;

        /// <summary>Moves the insert and its attributes.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            foreach (ObjectId id in AttributeCollection) (id.Target as Entity)?.TransformBy(transform);
            BlockTransform = transform * BlockTransform;
        }
        /// <summary>
        /// The block's entities (attribute definitions aside) moved by BlockTransform, and the
        /// attributes; an entity that cannot take the transform (an arc under a non-uniform
        /// scale) adds its own box moved by it.
        /// </summary>
        public override Extents3d? Bounds
        {
            get
            {
                var box = new Extents3d();
                bool any = false;
                var m = BlockTransform;
                void Add(Extents3d? b) { if (b != null) { box.AddExtents(b.Value); any = true; } }
                if (block.Target is BlockTableRecord btr)
                    foreach (ObjectId id in btr)
                    {
                        if (!(id.Target is Entity e) || e is AttributeDefinition) continue;
                        Extents3d? b;
                        try { b = e.GetTransformedCopy(m).Bounds; }
                        catch (Runtime.Exception) { b = e.Bounds; if (b != null) { var t = b.Value; t.TransformBy(m); b = t; } }
                        Add(b);
                    }
                foreach (ObjectId id in AttributeCollection) Add((id.Target as Entity)?.Bounds);
                return any ? box : (Extents3d?)null;
            }
        }
        /// <summary>New copies of the block's entities, moved by BlockTransform.</summary>
        internal override void ExplodeTo(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            if (block.Target is BlockTableRecord btr)
                foreach (ObjectId id in btr)
                    if (id.Target is Entity e) entitySet.Add(e.GetTransformedCopy(m));
        }
        /// <summary>A copy without attributes.</summary>
        public override object Clone() { var c = (BlockReference)base.Clone(); c.attributeIds = new ObjectId[0]; return c; }
        internal override void FillSnapshot(DBObject snapshot) { ((BlockReference)snapshot).attributeIds = attributeIds; }
    }
}
