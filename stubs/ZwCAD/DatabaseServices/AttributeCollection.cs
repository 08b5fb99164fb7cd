// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AttributeCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class AttributeCollection : IEnumerable
    {
        protected internal AttributeCollection() { }
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public ObjectId AppendAttribute(AttributeReference attributeToAdd) { throw new NotImplementedException(); }
    }
}
