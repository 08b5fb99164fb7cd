// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): DBObject.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class DBObject : Drawable
    {
        protected internal DBObject() { }
        public ObjectId SetField(Field field) { throw new NotImplementedException(); }
        public ObjectIdCollection GetPersistentReactorIds() { throw new NotImplementedException(); }
        public ResultBuffer GetXDataForApplication(string applicationName) { throw new NotImplementedException(); }
        public void CreateExtensionDictionary() { throw new NotImplementedException(); }
        public void DowngradeOpen() { throw new NotImplementedException(); }
        public void Erase() { throw new NotImplementedException(); }
        public void Erase(bool erasing) { throw new NotImplementedException(); }
        public void UpgradeOpen() { throw new NotImplementedException(); }
        public bool IsErased => throw new NotImplementedException();
        public Database Database => throw new NotImplementedException();
        public Drawable Drawable => throw new NotImplementedException();
        public ObjectId ExtensionDictionary => throw new NotImplementedException();
        public ObjectId ObjectId => throw new NotImplementedException();
        public ObjectId OwnerId => throw new NotImplementedException();
        public ResultBuffer XData { get; set; }
    }
}
