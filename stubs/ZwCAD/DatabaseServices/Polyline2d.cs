// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A 2D polyline whose vertices are objects of their own (Vertex2d, added to the drawing with
    /// it); parameters are vertex indices, bulges bend the segments as in Polyline.
    /// </summary>
    public partial class Polyline2d : Curve, IEnumerable
    {
        /// <summary>
        /// Vertex objects join the drawing under this polyline's id when it is added and at each
        /// append. Pieces come from the positions and bulges of the vertices that are not erased,
        /// at the first vertex's Z.
        /// </summary>
        private List<Vertex2d> verts = new List<Vertex2d>();
        private bool closed;
        private Poly2dType type;
        protected internal Polyline2d() { }
        internal override string DxfName => "POLYLINE";
        internal List<Vertex2d> Vertices => verts;
        internal override bool Cached => false;
        internal override double PlaneZ => verts.Count > 0 ? verts[0].Position.Z : 0;
        public override object Clone() { var c = (Polyline2d)base.Clone(); c.verts = verts.Select(v => (Vertex2d)v.Clone()).ToList(); return c; }
        internal override void OnAddedToDatabase() { base.OnAddedToDatabase(); Own(); }
        private void Own() { if (db != null) foreach (var v in verts) if (v.db == null) db.Add(v, ObjectId); }

        /// <summary>The ids of the vertices.</summary>
        public IEnumerator GetEnumerator() { Own(); return verts.Where(v => !v.IsErased).Select(v => v.ObjectId).ToList().GetEnumerator(); }
        public ObjectId AppendVertex(Vertex2d vertexToAppend)
        {
            Changing();
            verts.Add(vertexToAppend);
            Own();
            return vertexToAppend.ObjectId;
        }
        public double Length => Pcs.Sum(p => p.Len);
        public Poly2dType PolyType { get => type; set { Changing(); type = value; } }
        public override bool Closed { get => closed; set { Changing(); closed = value; } }

        internal override List<Pc> Build()
        {
            var v = verts.Where(x => !x.IsErased).Select(x => (x.Position.X, x.Position.Y, x.Bulge)).ToList();
            if (v.Count == 1) return new List<Pc> { Pc.Line(v[0].X, v[0].Y, PlaneZ, v[0].X, v[0].Y, PlaneZ, 0, 0) };
            return Cg.FromBulges(v, PlaneZ, closed);
        }
        public override void TransformBy(Matrix3d transform)
        {
            bool keep = Cg.Keeps(transform);
            Changing();
            foreach (var v in verts) { v.TransformBy(transform); if (!keep) v.Bulge = -v.Bulge; }
        }
        internal override void ExplodeTo(DBObjectCollection entitySet)
        {
            foreach (var p in Pcs.Where(x => x.Len > 0))
            {
                if (!p.IsArc) { entitySet.Add(new Line(p.A, p.B)); continue; }
                double s = p.Sw > 0 ? p.A0 : p.A0 + p.Sw;
                entitySet.Add(new Arc(new Point3d(p.Cx, p.Cy, p.Az), p.R, s, s + Math.Abs(p.Sw)));
            }
        }
    }
}
