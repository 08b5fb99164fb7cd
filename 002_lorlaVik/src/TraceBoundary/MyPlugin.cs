/*
 * Runs when the CAD host loads and unloads the assembly. On load it checks dependencies, starts
 * the updater, adds a ribbon panel with three commands and then initialises licensing, all under
 * the same key string. Ribbon and license errors are swallowed, so a failure in one does not block
 * the other or the load. On unload it logs the license account out.
 */
using MIVELIA.License.Client.ManagedWrapper;
using MIVELIA.Updater;
using System;
using ZwSoft.ZwCAD.Runtime;
using Exception = System.Exception;

namespace TraceBoundary
{
    public class MyPlugin : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {
            // This runs outside any try, so its exceptions reach the host, and it comes before
            // anything else.
            MIVELIA.CadHost.CadHost.EnsureDependencies(typeof(MyPlugin).Assembly);
            MiveliaUpdater.Start("TBTP", null, typeof(MyPlugin).Assembly);

            try
            {
                // A ribbon failure is ignored so that license initialisation below still runs.
                AddRibbon();
            }
            catch (Exception)
            {
            }


            try
            {
                // License setup runs after the ribbon, and its errors are also ignored.
                MiveliaLicenseProxy.Initialize("TBTP");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>TB ribbon (chuẩn CadHost).</summary>
        private static void AddRibbon()
        {
            // The 16 and 32 pixel images are loaded by resource name from this assembly and shared
            // by all three buttons.
            var asm = typeof(MyPlugin).Assembly;
            var img16 = MIVELIA.CadHost.CadRibbon.LoadImage(asm, "Ribbon.TBTP16.png");
            var img32 = MIVELIA.CadHost.CadRibbon.LoadImage(asm, "Ribbon.TBTP32.png");

            // Each button sends its Command string, such as "_TB", to the host. The Settings
            // button is the only one not marked Large. The help file and the Defs.Vie() language
            // flag go to the panel too.
            MIVELIA.CadHost.CadRibbon.AddPanel("Quick Trace Boundary by MIVELIA", new[]
            {
                new MIVELIA.CadHost.RibbonCommand
                {
                    Text = Defs.T("Dò đường bao", "Trace Boundary"),
                    Command = "_TB", Large = true, Image = img16, LargeImage = img32,
                    ToolTip = Defs.T("TB – Dò đường bao kín tại điểm chọn",
                                     "TB – Trace a closed boundary at picked points"),
                },
                new MIVELIA.CadHost.RibbonCommand
                {
                    Text = Defs.T("Bao ngoài", "Outside Boundary"),
                    Command = "_TJ", Large = true, Image = img16, LargeImage = img32,
                    ToolTip = Defs.T("TJ – Đường bao ngoài của các đối tượng chọn",
                                     "TJ – Outside boundary of selected objects"),
                },
                new MIVELIA.CadHost.RibbonCommand
                {
                    Text = Defs.T("Cài đặt", "Settings"), Command = "_TBSET",
                    Image = img16, LargeImage = img32, ToolTip = "TBSET"
                },
            }, "TBTP", MIVELIA.CadHost.CadRibbon.BundleFile(typeof(MyPlugin).Assembly, "TBTP_help.html"), Defs.Vie());
            // Runs only after the panel is added and passes the TRACEBOUNDARY name.
            MIVELIA.CadHost.CadRibbon.RemoveLegacyCuix("TRACEBOUNDARY");
        }

        void IExtensionApplication.Terminate()
        {
            // Logout errors are swallowed so that unloading is never interrupted.
            try { MiveliaLicenseProxy.AccountLogout("TBTP"); } catch { }
        }
    }
}
