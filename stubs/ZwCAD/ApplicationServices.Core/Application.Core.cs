// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.ApplicationServices.Core): Application.
// The host program raises Idle between commands and BeginQuit/QuitWillStart at the end of input.
// System variables are a table (mirrors for CLAYER and CMDNAMES); ONLINEUSERID is empty: nobody
// is signed in.

namespace ZwSoft.ZwCAD.ApplicationServices.Core
{
    public partial class Application
    {
        private static readonly DocumentCollection documents = new DocumentCollection();
        private static readonly ZwSoft.ZwCAD.Windows.Window mainWindow = new ZwSoft.ZwCAD.Windows.Window();
        private static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ONLINEUSERID"] = "",
            ["FILEDIA"] = (short)1,
            ["CMDECHO"] = (short)1,
            ["OSMODE"] = (short)4133,
            ["LUPREC"] = (short)4,
            ["NOMUTT"] = (short)0,
            ["VIEWSIZE"] = 100.0,
            ["VIEWCTR"] = null,
        };
        protected internal Application() { }
        public static event EventHandler Idle;
        public static event EventHandler BeginQuit;
        public static event EventHandler QuitWillStart;

        /// <summary>WPF: cannot run under Mono.</summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window window, bool persistSizeAndPosition)
        {
            new System.Windows.Interop.WindowInteropHelper(window).Owner = owner;
            return window.ShowDialog();
        }

        /// <summary>An unknown name throws Runtime.Exception(InvalidInput), as the CAD does.</summary>
        public static object GetSystemVariable(string name)
        {
            if (name.Equals("CMDNAMES", StringComparison.OrdinalIgnoreCase)) return string.Join("'", CommandLine.Running);
            if (name.Equals("CLAYER", StringComparison.OrdinalIgnoreCase))
            {
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                    return ((LayerTableRecord)tr.GetObject(db.Clayer, OpenMode.ForRead)).Name;
            }
            if (!sysvars.TryGetValue(name, out object v)) throw new Runtime.Exception(ErrorStatus.InvalidInput, name);
            // Unless VIEWCTR has been set, this stub reports the origin for it, whereas the CAD
            // reports the centre of the current view.
            return v ?? new Point3d(0, 0, 0);
        }

        /// <summary>The value takes the variable's type (integers are shorts); CLAYER makes the layer current.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (name.Equals("CLAYER", StringComparison.OrdinalIgnoreCase))
            {
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    if (!lt.Has((string)value)) throw new Runtime.Exception(ErrorStatus.InvalidInput, name);
                    db.Clayer = lt[(string)value];
                    tr.Commit();
                }
                return;
            }
            if (!sysvars.TryGetValue(name, out object old) || name.Equals("CMDNAMES", StringComparison.OrdinalIgnoreCase))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, name);
            sysvars[name] = old == null || value == null ? value : Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This stub only writes the alert to the command line and returns at once, whereas the CAD
        /// shows the message in a modal alert dialog.
        /// </summary>
        public static void ShowAlertDialog(string message) => CommandLine.Write("\n[Alert] " + message + "\n");
        public static DocumentCollection DocumentManager => documents;
        public static ZwSoft.ZwCAD.Windows.Window MainWindow => mainWindow;

        internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);

        internal static void OnQuit()
        {
            BeginQuit?.Invoke(null, EventArgs.Empty);
            QuitWillStart?.Invoke(null, EventArgs.Empty);
        }
    }
}
