// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBText.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBText : Entity
    {
        public DBText() { }
        public string getTextWithFieldCodes() { throw new NotImplementedException(); }
        public void AdjustAlignment(Database alternateDatabaseToUse) { throw new NotImplementedException(); }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public Point3d Position { get; set; }
        public string TextString { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
    }
}
