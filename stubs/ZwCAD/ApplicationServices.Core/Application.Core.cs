// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices.Core): Application.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.ApplicationServices.Core
{
    public partial class Application
    {
        protected internal Application() { }
        public static event EventHandler Idle;
        public static event EventHandler BeginQuit;
        public static event EventHandler QuitWillStart;
        public static bool? ShowModalWindow(IntPtr owner, Window window, bool persistSizeAndPosition) { throw new NotImplementedException(); }
        public static object GetSystemVariable(string name) { throw new NotImplementedException(); }
        public static void SetSystemVariable(string name, object value) { throw new NotImplementedException(); }
        public static void ShowAlertDialog(string message) { throw new NotImplementedException(); }
        public static DocumentCollection DocumentManager => throw new NotImplementedException();
        public static Window MainWindow => throw new NotImplementedException();
    }
}
