// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Entity.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Layer (name, and id once resolved in a database), colour index (256 ByLayer), linetype,
    /// lineweight, visibility; the geometry lives in the subclasses.
    /// </summary>
    public partial class Entity : DBObject
    {
        private string layer = "0";
        private ObjectId layerId;
        private int colorIndex = 256;
        private string linetype = "ByLayer";
        private double linetypeScale = 1;
        private LineWeight lineWeight = LineWeight.ByLayer;
        private bool visible = true;

        protected internal Entity() { }

        /// <summary>Records the coming change in the current transaction; geometry setters call it first.</summary>
        internal virtual void Changing() { Database.Touch(this); }

        internal override void OnAddedToDatabase()
        {
            if (layerId.IsNull || layerId.Database != db) layerId = FindLayer(db, layer, false);
        }

        /// <summary>The layer's id in a drawing; a missing name throws (must) or gives Null.</summary>
        private static ObjectId FindLayer(Database d, string name, bool must = true)
        {
            var lt = d?.LayerTableId.Target as LayerTable;
            if (lt != null && lt.Has(name)) return lt[name];
            if (must && lt != null) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
            return ObjectId.Null;
        }

        public Plane GetPlane() { return new Plane(new Point3d(0, 0, PlaneZ), PlaneNormal); }
        internal virtual double PlaneZ => 0;
        internal virtual Vector3d PlaneNormal => new Vector3d(0, 0, 1);

        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            var e = (Entity)Clone();
            e.TransformBy(transform);
            return e;
        }
        public virtual void TransformBy(Matrix3d transform) { throw new NotImplementedException(); }
        public void Explode(DBObjectCollection entitySet)
        {
            var parts = new DBObjectCollection();
            ExplodeTo(parts);
            foreach (DBObject o in parts)
            {
                if (o is Entity e && !(this is BlockReference)) e.SetPropertiesFrom(this);
                entitySet.Add(o);
            }
        }
        /// <summary>The entities this one breaks into; the CAD refuses entities that do not break up.</summary>
        internal virtual void ExplodeTo(DBObjectCollection entitySet) { throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        /// <summary>
        /// Highlight and Unhighlight do nothing in this stub, while the CAD redraws the entity
        /// highlighted on screen and back again.
        /// </summary>
        public void Highlight() { }
        /// <summary>
        /// The projection plane is ignored here and the crossings are still found in the XY plane,
        /// whereas the CAD projects both entities onto the given plane first.
        /// </summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            IntersectWith(entityPointer, intersectType, points, thisGraphicSystemMarker, otherGraphicSystemMarker);
        }
        /// <summary>Crossings in the XY plane, each point once; the extended operand runs on past its ends (an arc becomes its circle).</summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extA = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extB = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            var a = EdgePieces(); var b = entityPointer.EdgePieces();
            double tol = Cg.Tol(a.Concat(b));
            var found = new List<Point3d>();
            for (int i = 0; i < a.Count; i++)
                for (int j = 0; j < b.Count; j++)
                {
                    bool aS = extA && i == 0 && OpenEnds, aE = extA && i == a.Count - 1 && OpenEnds;
                    bool bS = extB && j == 0 && entityPointer.OpenEnds, bE = extB && j == b.Count - 1 && entityPointer.OpenEnds;
                    foreach (var (fa, _) in Cg.Cross(a[i], aS, aE, b[j], bS, bE, tol))
                    {
                        var p = a[i].Pt(fa);
                        if (!found.Any(q => Cg.Same(q, p, tol * 10)) && !points.Cast<Point3d>().Any(q => Cg.Same(q, p, tol * 10)))
                        { found.Add(p); points.Add(p); }
                    }
                }
        }
        /// <summary>The entity's outline as pieces, for intersections.</summary>
        internal virtual List<Pc> EdgePieces() { throw new NotImplementedException(); }
        /// <summary>True when the first and last pieces may be extended (open curves).</summary>
        internal virtual bool OpenEnds => false;

        public void JoinEntities(Entity[] otherEntities)
        {
            var rest = otherEntities.ToList();
            while (rest.Count > 0)
            {
                var e = rest.FirstOrDefault(TryJoin);
                if (e == null) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                rest.Remove(e);
            }
        }
        public void JoinEntity(Entity secondaryEntity)
        {
            if (!TryJoin(secondaryEntity)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }
        /// <summary>Joins another entity onto this one's end or start when they meet; false when they do not.</summary>
        internal virtual bool TryJoin(Entity other) { throw new Runtime.Exception(ErrorStatus.NotApplicable); }

        public void SetDatabaseDefaults() { SetDatabaseDefaults(HostApplicationServices.WorkingDatabase); }
        public void SetDatabaseDefaults(Database sourceDatabase)
        {
            Changing();
            if (sourceDatabase != null && !sourceDatabase.Clayer.IsNull) LayerId = sourceDatabase.Clayer;
            // Colour, linetype, linetype scale, lineweight and visibility are reset to fixed
            // values here, while the CAD takes them from the drawing's current colour, linetype,
            // linetype scale and lineweight settings.
            colorIndex = 256; linetype = "ByLayer"; linetypeScale = 1; lineWeight = LineWeight.ByLayer; visible = true;
        }
        public void SetPropertiesFrom(Entity entity)
        {
            Changing();
            layer = entity.Layer; layerId = entity.layerId;
            if (db != null && layerId.Database != db) layerId = FindLayer(db, layer, false);
            colorIndex = entity.colorIndex; linetype = entity.linetype; linetypeScale = entity.linetypeScale;
            lineWeight = entity.lineWeight; visible = entity.visible;
        }
        public void Unhighlight() { }
        public bool Visible { get => visible; set { Changing(); visible = value; } }
        public Color Color
        {
            get => Color.FromColorIndex(ColorMethod.ByAci, (short)colorIndex);
            // Only the colour index is stored, and the getter always builds an index colour from
            // it, unlike the CAD, which keeps true colours on an entity.
            set { Changing(); colorIndex = value.ColorIndex; }
        }
        public double LinetypeScale { get => linetypeScale; set { Changing(); linetypeScale = value; } }
        public Extents3d GeometricExtents => Bounds ?? throw new Runtime.Exception(ErrorStatus.InvalidExtents);
        public int ColorIndex { get => colorIndex; set { Changing(); colorIndex = value; } }
        public LineWeight LineWeight { get => lineWeight; set { Changing(); lineWeight = value; } }
        public ObjectId LayerId
        {
            get => layerId;
            set
            {
                var r = value.Target as LayerTableRecord;
                if (r == null) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                Changing();
                layerId = value; layer = r.Name;
            }
        }
        public string Layer
        {
            get => layerId.Target is LayerTableRecord r ? r.Name : layer;
            set
            {
                var id = db != null ? FindLayer(db, value) : ObjectId.Null;
                Changing();
                layer = value; layerId = id;
            }
        }
        public string Linetype { get => linetype; set { Changing(); linetype = value; } }
    }
}
