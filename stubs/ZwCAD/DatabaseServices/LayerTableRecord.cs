// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LayerTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class LayerTableRecord : SymbolTableRecord
    {
        public LayerTableRecord() { }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsOff { get; set; }
        public bool IsPlottable { get; set; }
        public Color Color { get; set; }
        public LineWeight LineWeight { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
    }
}
