// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Handle.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct Handle
    {
        public Handle(long value) : this() { throw new NotImplementedException(); }
        public string ToString() { throw new NotImplementedException(); }
        public long Value => throw new NotImplementedException();
    }
}
