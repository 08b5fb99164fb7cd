// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): IdPair.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct IdPair
    {
        public bool IsCloned => throw new NotImplementedException();
        public bool IsPrimary => throw new NotImplementedException();
        public ObjectId Value => throw new NotImplementedException();
    }
}
