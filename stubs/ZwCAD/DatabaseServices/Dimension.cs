// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Dimension.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Dimension : Entity
    {
        protected internal Dimension() { }
        public Color Dimclrt { get; set; }
    }
}
