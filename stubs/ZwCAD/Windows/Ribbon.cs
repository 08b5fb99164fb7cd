// Stand-in for the ZwCAD ribbon API (ZwSoft.Windows, ZwWindows.dll): the CAD's ribbon, its tabs,
// panels and buttons, as far as MIVELIA.CadHost.CadRibbon uses them. WPF-flavoured (images are
// ImageSource, handlers are ICommand), so it does not run under Mono.
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZwSoft.Windows
{
    public static class ComponentManager
    {
        static readonly RibbonControl _ribbon = new RibbonControl();
        public static RibbonControl Ribbon => _ribbon;
    }

    public class RibbonControl
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonButton> Items { get; } = new Collection<RibbonButton>();
    }

    public enum RibbonItemSize { Standard, Large }

    public class RibbonButton
    {
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public object ToolTip { get; set; }
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
    }
}
