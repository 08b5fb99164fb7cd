// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): HatchLoop.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A copy of one loop of a hatch, given as bulge vertices.</summary>
    public partial class HatchLoop
    {
        private readonly HatchLoopTypes type;
        private readonly List<(double x, double y, double b)> v;
        protected internal HatchLoop() { }
        internal HatchLoop(HatchLoopTypes type, List<(double x, double y, double b)> v) { this.type = type; this.v = new List<(double, double, double)>(v); }
        public bool IsPolyline => true;
        public BulgeVertexCollection Polyline => new BulgeVertexCollection(v.Select(p => new BulgeVertex(new Point2d(p.x, p.y), p.b)));
        public Curve2dCollection Curves => throw new NotImplementedException();
    }
}
