// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AttributeReference.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AttributeReference : DBText
    {
        private bool constant;
        public AttributeReference() { }
        internal override string DxfName => "ATTRIB";
        /// <summary>Takes the definition's tag, text and placement, then moves them by the reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d transform)
        {
            var d = attributeDefinition;
            Tag = d.Tag; Invisible = d.Invisible; constant = d.Constant;
            TextString = d.TextString; Height = d.Height; Rotation = d.Rotation; TextStyleId = d.TextStyleId;
            Position = d.Position; AlignmentPoint = d.AlignmentPoint; HorizontalMode = d.HorizontalMode; VerticalMode = d.VerticalMode;
            TransformBy(transform);
        }
        public bool Invisible { get; set; }
        public bool IsConstant => constant;
        public string Tag { get; set; }
    }
}
