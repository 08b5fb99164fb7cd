using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Một trang trong rail điều hướng. Vì ShellPage kế thừa ContentControl nên trang
    /// chỉ cần đặt nội dung là nội dung thật: <c>new ShellPage { Content = body }</c>.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public class ShellPage : ContentControl
    {
        public string Title    { get; set; }
        public string TitleEn  { get; set; }
        public string NavLabel { get; set; }
        public string NavLabelEn { get; set; }
        public string Subtitle { get; set; }
        public string SubtitleEn { get; set; }
        public string Glyph    { get; set; }
        public Brush  Accent   { get; set; }
        public bool   Scroll   { get; set; }

        public ShellPage()
        {
            // Empty strings rather than null, so headers and nav labels never show null.
            Title = ""; Subtitle = ""; Glyph = "";
            Accent = new SolidColorBrush(Color.FromRgb(0x3B, 0x9E, 0xDB));
            // Pages scroll by default; set false for pages that size or scroll themselves.
            Scroll = true;
        }

        /// <summary>
        /// Nav and View are set by BuildRail and are null until the window has loaded.
        /// </summary>
        internal RadioButton Nav;
        internal FrameworkElement View;
    }
}
