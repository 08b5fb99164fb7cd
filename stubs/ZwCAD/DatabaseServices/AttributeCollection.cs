// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): AttributeCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>The ids of a block reference's attributes, erased ones left out.</summary>
    public partial class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        protected internal AttributeCollection() { }
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public IEnumerator GetEnumerator() { return owner.attributeIds.Where(id => !id.IsErased).ToList().GetEnumerator(); }
        /// <summary>Adds the attribute to the reference's drawing, owned by the reference.</summary>
        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (owner.db == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            Database.Touch(owner);
            var id = owner.db.Add(attributeToAdd, owner.ObjectId);
            owner.attributeIds = owner.attributeIds.Concat(new[] { id }).ToArray();
            return id;
        }
    }
}
