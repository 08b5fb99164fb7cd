// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AttributeDefinition.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AttributeDefinition : DBText
    {
        protected internal AttributeDefinition() { }
        internal override string DxfName => "ATTDEF";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public string Tag { get; set; }
    }
}
