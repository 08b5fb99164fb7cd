// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): TypedValue.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value) : this() { throw new NotImplementedException(); }
        public TypedValue(int typeCode) : this() { throw new NotImplementedException(); }
        public object Value => throw new NotImplementedException();
        public short TypeCode => throw new NotImplementedException();
    }
}
