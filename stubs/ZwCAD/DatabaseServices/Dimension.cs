// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Dimension.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Dimension : Entity
    {
        internal override string DxfName => "DIMENSION";
        protected internal Dimension() { }
        public Color Dimclrt { get; set; }
    }
}
