// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AssocArray.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AssocArray
    {
        protected internal AssocArray() { }
        public static AssocArray CreateArray(ObjectIdCollection sourceEntites, VertexRef basePoint, AssocArrayParameters parameters) { throw new NotImplementedException(); }
    }
}
