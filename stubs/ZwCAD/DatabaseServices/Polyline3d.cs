// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A 3D polyline of straight segments whose vertices are objects of their own
    /// (PolylineVertex3d, added to the drawing with it); parameters are vertex indices.
    /// </summary>
    public partial class Polyline3d : Curve, IEnumerable
    {
        /// <summary>
        /// Vertex objects join the drawing under this polyline's id when it is added and at each
        /// append. Pieces are straight segments between the vertices that are not erased, and a
        /// single vertex gives one zero-length piece.
        /// </summary>
        private List<PolylineVertex3d> verts = new List<PolylineVertex3d>();
        private bool closed;
        private Poly3dType type;
        protected internal Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            this.type = type; this.closed = closed;
            foreach (Point3d p in vertices) verts.Add(new PolylineVertex3d(p));
        }
        internal override string DxfName => "POLYLINE";
        internal override bool Cached => false;
        public override object Clone() { var c = (Polyline3d)base.Clone(); c.verts = verts.Select(v => (PolylineVertex3d)v.Clone()).ToList(); return c; }
        internal override void OnAddedToDatabase() { base.OnAddedToDatabase(); Own(); }
        private void Own() { if (db != null) foreach (var v in verts) if (v.db == null) db.Add(v, ObjectId); }

        /// <summary>The ids of the vertices.</summary>
        public IEnumerator GetEnumerator() { Own(); return verts.Where(v => !v.IsErased).Select(v => v.ObjectId).ToList().GetEnumerator(); }
        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            Changing();
            verts.Add(vertexToAppend);
            Own();
            return vertexToAppend.ObjectId;
        }
        public double Length => Pcs.Sum(p => p.Len);
        public Poly3dType PolyType { get => type; set { Changing(); type = value; } }
        public override bool Closed { get => closed; set { Changing(); closed = value; } }

        internal override List<Pc> Build()
        {
            var v = verts.Where(x => !x.IsErased).Select(x => x.Position).ToList();
            var ps = new List<Pc>();
            if (v.Count == 1) ps.Add(Pc.Line(v[0], v[0], 0, 0));
            int n = v.Count < 2 ? 0 : closed ? v.Count : v.Count - 1;
            for (int i = 0; i < n; i++) ps.Add(Pc.Line(v[i], v[(i + 1) % v.Count], i, i + 1));
            return ps;
        }
        public override void TransformBy(Matrix3d transform) { Changing(); foreach (var v in verts) v.TransformBy(transform); }
        internal override void ExplodeTo(DBObjectCollection entitySet)
        {
            foreach (var p in Pcs.Where(x => x.Len > 0)) entitySet.Add(new Line(p.A, p.B));
        }
    }
}
