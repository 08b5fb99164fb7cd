/*
 * Plain mutable data holder with no logic: display text, a command string, tooltip, size flag and
 * two WPF images.
 */
using System.Windows.Media;

namespace MIVELIA.CadHost
{
    public sealed class RibbonCommand
    {
        public string Text;
        public string Command;
        public string ToolTip;
        public bool Large;
        public ImageSource Image;
        public ImageSource LargeImage;
    }
}
