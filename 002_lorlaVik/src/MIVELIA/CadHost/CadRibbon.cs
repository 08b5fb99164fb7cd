using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZwSoft.Windows;

namespace MIVELIA.CadHost
{
    /// <summary>
    /// Ribbon của plugin: một panel trên tab MIVELIA dùng chung, mỗi nút gửi lệnh của nó.
    /// </summary>
    public static class CadRibbon
    {
        public const string TabId = "MIVELIA";

        /// <summary>
        /// Image of the first manifest resource whose name ends with name, e.g. "Ribbon.TBTP16.png"
        /// finds "TraceBoundary.Ribbon.TBTP16.png". Null when there is none.
        /// </summary>
        public static ImageSource LoadImage(Assembly asm, string name)
        {
            string res = asm.GetManifestResourceNames()
                .FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));
            if (res == null) return null;
            using (Stream s = asm.GetManifestResourceStream(res))
            {
                // OnLoad decodes during EndInit, so the stream can be closed; Freeze makes the
                // image shareable.
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = s;
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
        }

        /// <summary>
        /// Adds a panel titled title, with one button per command, to the shared MIVELIA tab,
        /// creating the tab when the ribbon has none. The panel id is appCode. When helpFile is
        /// given a last button opens it, labelled in Vietnamese or English.
        /// </summary>
        public static void AddPanel(string title, RibbonCommand[] commands, string appCode, string helpFile, bool vietnamese)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTab tab = ribbon.Tabs.FirstOrDefault(t => t.Id == TabId);
            if (tab == null)
            {
                tab = new RibbonTab { Id = TabId, Title = TabId };
                ribbon.Tabs.Add(tab);
            }
            var source = new RibbonPanelSource { Id = appCode, Title = title };
            foreach (RibbonCommand c in commands)
            {
                string command = c.Command;
                source.Items.Add(new RibbonButton
                {
                    Text = c.Text,
                    ShowText = true,
                    ShowImage = (c.Large ? c.LargeImage : c.Image) != null,
                    Image = c.Image,
                    LargeImage = c.LargeImage,
                    Size = c.Large ? RibbonItemSize.Large : RibbonItemSize.Standard,
                    ToolTip = c.ToolTip,
                    CommandParameter = command,
                    CommandHandler = new Handler(() => Send(command)),
                });
            }
            if (!string.IsNullOrEmpty(helpFile))
                source.Items.Add(new RibbonButton
                {
                    Text = vietnamese ? "Hướng dẫn" : "Help",
                    ShowText = true,
                    ToolTip = helpFile,
                    CommandHandler = new Handler(() => Process.Start(new ProcessStartInfo(helpFile) { UseShellExecute = true })),
                });
            tab.Panels.Add(new RibbonPanel { Source = source });
        }

        /// <summary>
        /// Path of file in the plug-in's bundle: the first of the DLL's folder and its three parents
        /// (as far up as the updater looks for PackageContents.xml) that holds it, otherwise the
        /// path beside the DLL.
        /// </summary>
        public static string BundleFile(Assembly plugin, string file)
        {
            string dir = Path.GetDirectoryName(plugin.Location) ?? "";
            var d = new DirectoryInfo(dir);
            for (int i = 0; i < 4 && d != null; i++, d = d.Parent)
            {
                string path = Path.Combine(d.FullName, file);
                if (File.Exists(path)) return path;
            }
            return Path.Combine(dir, file);
        }

        /// <summary>
        /// Unloads the CAD's menu group named group (an old CUIX menu of the plugin), if loaded.
        /// </summary>
        public static void RemoveLegacyCuix(string group)
        {
            dynamic groups = ((dynamic)ZwSoft.ZwCAD.ApplicationServices.Application.ZcadApplication).MenuGroups;
            foreach (dynamic g in groups)
                if (string.Equals((string)g.Name, group, StringComparison.OrdinalIgnoreCase))
                {
                    g.Unload();
                    return;
                }
        }

        // The trailing space acts as Enter; on VinaCAD the command prefixes are stripped.
        private static void Send(string command)
        {
            var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc?.SendStringToExecute(CadHost.NormalizeCommand(command) + " ", true, false, true);
        }

        private sealed class Handler : ICommand
        {
            private readonly Action _run;
            public Handler(Action run) { _run = run; }
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => _run();
        }
    }
}
