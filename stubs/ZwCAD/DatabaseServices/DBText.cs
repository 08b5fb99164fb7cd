// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBText.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// A line of text from Position (left of the baseline); with another justification it is
    /// placed by AlignmentPoint. Its box is estimated as (number of characters x height) by height.
    /// </summary>
    public partial class DBText : Entity
    {
        private Point3d pos, align;
        private double height, rot;
        private string text = "";
        private TextHorizontalMode hm;
        private TextVerticalMode vm;
        private ObjectId style;
        public DBText() { }
        internal override string DxfName => "TEXT";
        internal override double PlaneZ => pos.Z;
        private double Width => text.Length * height;
        private Point3d Off(double dx, double dy) => new Point3d(pos.X + dx * Math.Cos(rot) - dy * Math.Sin(rot), pos.Y + dx * Math.Sin(rot) + dy * Math.Cos(rot), pos.Z);

        public string getTextWithFieldCodes() { return text; }
        /// <summary>Places Position so that the text's justification point lies on AlignmentPoint.</summary>
        public void AdjustAlignment(Database alternateDatabaseToUse)
        {
            if (hm == TextHorizontalMode.TextLeft && vm == 0) return;
            double dx = hm == TextHorizontalMode.TextCenter ? Width / 2 : hm == TextHorizontalMode.TextRight ? Width : 0;
            double dy = vm == TextVerticalMode.TextVerticalMid ? height / 2 : 0;
            Changing();
            pos = new Point3d(align.X - dx * Math.Cos(rot) + dy * Math.Sin(rot), align.Y - dx * Math.Sin(rot) - dy * Math.Cos(rot), align.Z);
        }
        public override Extents3d? Bounds
        {
            get
            {
                var pts = new[] { Off(0, 0), Off(Width, 0), Off(0, height), Off(Width, height) };
                return new Extents3d(new Point3d(pts.Min(p => p.X), pts.Min(p => p.Y), pos.Z), new Point3d(pts.Max(p => p.X), pts.Max(p => p.Y), pos.Z));
            }
        }
        public override void TransformBy(Matrix3d transform)
        {
            var o = pos.TransformBy(transform); var x = Off(1, 0).TransformBy(transform);
            Changing();
            height *= Cg.Dist(o, x); rot = Cg.Norm(Math.Atan2(x.Y - o.Y, x.X - o.X));
            pos = o; align = align.TransformBy(transform);
        }
        public double Height { get => height; set { Changing(); height = value; } }
        public double Rotation { get => rot; set { Changing(); rot = value; } }
        public ObjectId TextStyleId { get => style; set { Changing(); style = value; } }
        public Point3d AlignmentPoint { get => align; set { Changing(); align = value; } }
        public Point3d Position { get => pos; set { Changing(); pos = value; } }
        public string TextString { get => text; set { Changing(); text = value ?? ""; } }
        public TextHorizontalMode HorizontalMode { get => hm; set { Changing(); hm = value; } }
        public TextVerticalMode VerticalMode { get => vm; set { Changing(); vm = value; } }
    }
}
