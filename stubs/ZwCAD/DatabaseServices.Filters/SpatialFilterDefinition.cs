// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices.Filters): SpatialFilterDefinition.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices.Filters
{
    /// <summary>An xclip boundary: points in clip space (two points: opposite corners), its plane's normal and elevation.</summary>
    public partial struct SpatialFilterDefinition
    {
        private readonly Point2d[] points;
        internal readonly Vector3d normal;
        private readonly double elevation;
        private readonly bool enabled;
        public SpatialFilterDefinition(Point2dCollection points, Vector3d normal, double elevation, double frontClip, double backClip, bool enabled) : this()
        {
            var list = new List<Point2d>();
            foreach (Point2d p in points) list.Add(p);
            this.points = list.ToArray(); this.normal = normal; this.elevation = elevation; this.enabled = enabled;
        }
        public Point2dCollection GetPoints() { return points == null ? null : new Point2dCollection(points); }
        public bool Enabled => enabled;
        public double Elevation => elevation;
    }
}
