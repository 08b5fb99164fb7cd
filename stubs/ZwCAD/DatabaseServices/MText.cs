// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): MText.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class MText : Entity
    {
        protected internal MText() { }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public Point3d Location { get; set; }
        public string Contents { get; set; }
        public string Text => throw new NotImplementedException();
    }
}
