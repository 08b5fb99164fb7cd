// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices): Application.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public partial class Application
    {
        private static readonly StatusBar statusBar = new StatusBar();
        protected internal Application() { }
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static StatusBar StatusBar => statusBar;
        public static UIBindings UIBindings => throw new NotImplementedException();
        public static object ZcadApplication => throw new NotImplementedException();
    }
}
