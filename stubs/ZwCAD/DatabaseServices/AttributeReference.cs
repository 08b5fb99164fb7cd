// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AttributeReference.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AttributeReference : DBText
    {
        public AttributeReference() { }
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d transform) { throw new NotImplementedException(); }
        public bool Invisible { get; set; }
        public bool IsConstant => throw new NotImplementedException();
        public string Tag { get; set; }
    }
}
