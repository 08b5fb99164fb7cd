// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Field.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Field : DBObject
    {
        protected internal Field() { }
        public Field(string value) { throw new NotImplementedException(); }
        public void Evaluate() { throw new NotImplementedException(); }
    }
}
