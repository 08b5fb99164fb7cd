using System;
using System.Windows;
using System.Windows.Media;
using lorlaVik;

namespace TraceBoundary
{
    /// <summary>
    /// Công tắc giao diện sáng/tối và bảng màu dùng chung.
    /// </summary>
    public static class ShellTheme
    {
        /// <summary>
        /// This path is shared: the shell also stores the "Language" value under it.
        /// </summary>
        internal const string RegPath = "MIVELIA\\LTARC\\";
        public const string RegTheme = "Theme";     // "Dark" | "Light"

        /// <summary>True = tối, false = sáng. Mặc định tối (như thiết kế gốc).</summary>
        public static bool IsDark
        {
            get
            {
                // A missing value falls back to "Dark". Anything other than "Light" (any case)
                // counts as dark.
                string v = Regs.Get(RegPath, RegTheme, "Dark", RegTFType.YesNo);
                return !string.Equals(v, "Light", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static void Save(bool dark)
        {
            Regs.Set(RegPath, RegTheme, dark ? "Dark" : "Light", RegTFType.YesNo);
        }

        /// <summary>Nạp bảng màu Sh.* và màu nhấn vào dictionary.</summary>
        public static void Apply(ResourceDictionary res, bool dark)
        {
            // Both branches must set the same keys. A key set in only one theme would keep the old
            // brush after a switch.
            if (dark)
            {
                B(res, "Sh.AppBg",         0xFF202020);
                B(res, "Sh.RailBg",        0xFF1C1C1C);
                B(res, "Sh.CardBg",        0xFF2B2B2B);
                B(res, "Sh.ControlBg",     0xFF343434);
                B(res, "Sh.InputBg",       0xFF1F1F1F);
                B(res, "Sh.HeaderBg",      0xFF262626);
                // An alpha of 0x08 out of 255 gives a barely visible stripe over the card colour.
                B(res, "Sh.RowAlt",        0x08FFFFFF);   // sọc bảng nhạt
                B(res, "Sh.Stroke",        0xFF3A3A3A);   // đường viền bình thường
                B(res, "Sh.StrokeStrong",  0xFF6A6A6A);   // viền nhấn mạnh
                B(res, "Sh.Scroll",        0xFF5A5A5A);
                B(res, "Sh.Text",          0xFFFFFFFF);   // chữ — trắng tuyệt đối
                B(res, "Sh.TextSecondary", 0xFFC8C8C8);   // chữ phụ
                B(res, "Sh.TextTertiary",  0xFF9A9A9A);   // chữ thứ ba / ô trong bảng
                B(res, "Sh.Accent",        0xFF4CC2FF);
                B(res, "Sh.AccentSoft",    0x334CC2FF);
                B(res, "Sh.TextOnAccent",  0xFF000000);   // chữ trên nền nhấn — đen cho tương phản
                B(res, "Sh.NavHover",      0xFF2D2D2D);
                B(res, "Sh.NavSelected",   0xFF333333);
            }
            else
            {
                B(res, "Sh.AppBg",         0xFFF3F3F3);
                B(res, "Sh.RailBg",        0xFFEBEBEB);
                B(res, "Sh.CardBg",        0xFFFFFFFF);
                B(res, "Sh.ControlBg",     0xFFFBFBFB);
                B(res, "Sh.InputBg",       0xFFFFFFFF);
                B(res, "Sh.HeaderBg",      0xFFF7F7F7);
                B(res, "Sh.RowAlt",        0x06000000);   // sọc bảng nhạt
                B(res, "Sh.Stroke",        0xFFE0E0E0);   // đường viền bình thường
                B(res, "Sh.StrokeStrong",  0xFF8A8A8A);   // viền nhấn mạnh
                B(res, "Sh.Scroll",        0xFFC2C2C2);
                B(res, "Sh.Text",          0xFF1B1B1B);
                B(res, "Sh.TextSecondary", 0xFF5D5D5D);
                B(res, "Sh.TextTertiary",  0xFF8A8A8A);
                B(res, "Sh.Accent",        0xFF0067C0);
                B(res, "Sh.AccentSoft",    0x1F0067C0);
                B(res, "Sh.TextOnAccent",  0xFFFFFFFF);   // chữ trên nền nhấn — trắng
                B(res, "Sh.NavHover",      0xFFE6E6E6);
                B(res, "Sh.NavSelected",   0xFFDDDDDD);
            }
        }

        private static void B(ResourceDictionary res, string key, uint argb)
        {
            // Unpacks 0xAARRGGBB. For example, 0x334CC2FF gives alpha 0x33, red 0x4C, green 0xC2
            // and blue 0xFF. Each byte cast keeps only the low 8 bits.
            var brush = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            // A frozen brush cannot change. A theme switch replaces the dictionary entry, and
            // DynamicResource users pick up the new brush.
            brush.Freeze();
            res[key] = brush;
        }
    }
}
