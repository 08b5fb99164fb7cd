// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): Application.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class Application
    {
        protected internal Application() { }
        public static DocumentCollection DocumentManager => throw new NotImplementedException();
        public static StatusBar StatusBar => throw new NotImplementedException();
        public static UIBindings UIBindings => throw new NotImplementedException();
    }
}
