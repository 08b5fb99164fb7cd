// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): MText.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Paragraph text hanging from Location (top left); its box is estimated from the longest
    /// line (characters x height) and the number of lines.
    /// </summary>
    public partial class MText : Entity
    {
        private Point3d loc;
        private double height, rot;
        private string contents = "";
        private ObjectId style;
        protected internal MText() { }
        internal override string DxfName => "MTEXT";
        internal override double PlaneZ => loc.Z;
        public double Height { get => height; set { Changing(); height = value; } }
        public double Rotation { get => rot; set { Changing(); rot = value; } }
        public ObjectId TextStyleId { get => style; set { Changing(); style = value; } }
        public Point3d Location { get => loc; set { Changing(); loc = value; } }
        public string Contents { get => contents; set { Changing(); contents = value ?? ""; } }
        /// <summary>The contents without formatting codes, paragraphs as line breaks.</summary>
        public string Text
        {
            get
            {
                var s = System.Text.RegularExpressions.Regex.Replace(contents, @"\\[ACcFfHhQqTtWw][^;]*;|\\[LlOoKk]", "");
                return s.Replace("\\P", "\r\n").Replace("{", "").Replace("}", "");
            }
        }
        public override Extents3d? Bounds
        {
            get
            {
                var lines = Text.Split('\n');
                double w = lines.Max(l => l.TrimEnd('\r').Length) * height, h = lines.Length * height;
                var pts = new[] { (0.0, 0.0), (w, 0.0), (0.0, -h), (w, -h) }
                    .Select(p => (X: loc.X + p.Item1 * Math.Cos(rot) - p.Item2 * Math.Sin(rot), Y: loc.Y + p.Item1 * Math.Sin(rot) + p.Item2 * Math.Cos(rot))).ToList();
                return new Extents3d(new Point3d(pts.Min(p => p.X), pts.Min(p => p.Y), loc.Z), new Point3d(pts.Max(p => p.X), pts.Max(p => p.Y), loc.Z));
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            var o = loc.TransformBy(transform);
            var x = new Point3d(loc.X + Math.Cos(rot), loc.Y + Math.Sin(rot), loc.Z).TransformBy(transform);
            Changing();
            height *= Cg.Dist(o, x); rot = Cg.Norm(Math.Atan2(x.Y - o.Y, x.X - o.X)); loc = o;
        }
    }
}
