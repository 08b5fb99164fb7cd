// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TypedValue.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>A DXF group: its code and value.</summary>
    public partial struct TypedValue
    {
        private readonly short typeCode;
        private readonly object value;
        public TypedValue(int typeCode, object value) : this() { this.typeCode = (short)typeCode; this.value = value; }
        public TypedValue(int typeCode) : this() { this.typeCode = (short)typeCode; }
        public object Value => value;
        public short TypeCode => typeCode;
        public override string ToString() { return "(" + typeCode + "," + value + ")"; }
    }
}
