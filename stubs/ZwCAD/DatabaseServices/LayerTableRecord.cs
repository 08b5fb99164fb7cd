// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): LayerTableRecord.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class LayerTableRecord : SymbolTableRecord
    {
        /// <summary>A new layer: white, plottable, on, thawed, unlocked.</summary>
        public LayerTableRecord() { Color = Color.FromColorIndex(ColorMethod.ByAci, 7); IsPlottable = true; LineWeight = LineWeight.ByLineWeightDefault; }
        internal override string DxfName => "LAYER";
        internal override void OnAddedToDatabase()
        {
            if (LinetypeObjectId.IsNull && db.LinetypeTableId.Target is SymbolTable lt && lt.Has("Continuous")) LinetypeObjectId = lt["Continuous"];
        }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsOff { get; set; }
        public bool IsPlottable { get; set; }
        public Color Color { get; set; }
        public LineWeight LineWeight { get; set; }
        public ObjectId LinetypeObjectId { get; set; }
    }
}
