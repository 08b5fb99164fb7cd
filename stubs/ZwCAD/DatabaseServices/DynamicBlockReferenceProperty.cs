// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DynamicBlockReferenceProperty.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DynamicBlockReferenceProperty
    {
        protected internal DynamicBlockReferenceProperty() { }
        public bool ReadOnly => throw new NotImplementedException();
        public DynamicBlockReferencePropertyUnitsType UnitsType => throw new NotImplementedException();
        public object Value { get; set; }
        public string PropertyName => throw new NotImplementedException();
    }
}
