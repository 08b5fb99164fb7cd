using System.IO;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using CoreApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

// The host, the registry and the drawing are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Runs a script through the CAD host's command loop with TraceBoundary.dll loaded, as a user
    /// types it. Licensed commands begin behind the licence check: the session flag is set first.
    /// </summary>
    internal static class HostScript
    {
        /// <summary>The drawing of the last run, taken as the host closes it.</summary>
        public static Database Drawing;

        /// <summary>
        /// The plug-in's updater checks a manifest a minute after loading: unless a manifest is
        /// set already, it is pointed at this machine, so no test calls the address in the code.
        /// </summary>
        static HostScript()
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\MIVELIA\Updater"))
                if (key.GetValue("ManifestUrl") == null)
                    key.SetValue("ManifestUrl", Path.Combine(Path.GetTempPath(), "no-manifest.json"));
        }

        public static string Run(string script, bool licensed = true)
        {
            TraceBoundary.Lics.StoreSessionOk = licensed;
            Drawing = null;
            ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventHandler keep = (s, e) => Drawing = e.Document.Database;
            CoreApp.DocumentManager.DocumentToBeDestroyed += keep;
            var output = new StringWriter();
            try
            {
                ZwCAD.Host.Program.Run(new[] { typeof(TraceBoundary.MyPlugin).Assembly.Location },
                    new StringReader(script.Replace("\r", "")), output);
            }
            finally
            {
                CoreApp.DocumentManager.DocumentToBeDestroyed -= keep;
                TraceBoundary.Lics.StoreSessionOk = false;
            }
            return output.ToString();
        }
    }
}
