// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): ObjectId.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct ObjectId
    {
        public ObjectId() { }
        public DBObject GetObject(OpenMode mode) { throw new NotImplementedException(); }
        public string ToString() { throw new NotImplementedException(); }
        public static bool operator !=(ObjectId a, ObjectId b) { throw new NotImplementedException(); }
        public static bool operator ==(ObjectId a, ObjectId b) { throw new NotImplementedException(); }
        public bool IsErased => throw new NotImplementedException();
        public bool IsNull => throw new NotImplementedException();
        public Database Database => throw new NotImplementedException();
        public Handle Handle => throw new NotImplementedException();
        public IntPtr OldIdPtr => throw new NotImplementedException();
        public RXClass ObjectClass => throw new NotImplementedException();
        public static ObjectId Null => throw new NotImplementedException();
    }
}
