// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Extents3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// An axis-aligned box. A new (or default) Extents3d is empty: the first AddPoint or
    /// AddExtents sets it, and its MinPoint and MaxPoint read as the origin until then.
    /// </summary>
    public partial struct Extents3d
    {
        private Point3d min, max;
        private bool set;
        public Extents3d() { }
        public Extents3d(Point3d min, Point3d max) : this() { this.min = min; this.max = max; set = true; }
        public void AddExtents(Extents3d src) { if (src.set) { AddPoint(src.min); AddPoint(src.max); } }
        public void AddPoint(Point3d point)
        {
            if (!set) { min = max = point; set = true; return; }
            min = new Point3d(Math.Min(min.X, point.X), Math.Min(min.Y, point.Y), Math.Min(min.Z, point.Z));
            max = new Point3d(Math.Max(max.X, point.X), Math.Max(max.Y, point.Y), Math.Max(max.Z, point.Z));
        }
        /// <summary>Becomes the box around the eight transformed corners.</summary>
        public void TransformBy(Matrix3d transform)
        {
            if (!set) return;
            var e = new Extents3d();
            for (int i = 0; i < 8; i++)
                e.AddPoint(new Point3d((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z).TransformBy(transform));
            this = e;
        }
        public static bool operator !=(Extents3d a, Extents3d b) => !(a == b);
        public static bool operator ==(Extents3d a, Extents3d b) => a.min == b.min && a.max == b.max;
        public override bool Equals(object obj) => obj is Extents3d e && this == e;
        public override int GetHashCode() => min.GetHashCode() ^ max.GetHashCode();
        public override string ToString() => $"({min},{max})";
        public Point3d MaxPoint => max;
        public Point3d MinPoint => min;

        /// <summary>False until a point or non-empty extents was added.</summary>
        internal bool IsValid => set;
    }
}
