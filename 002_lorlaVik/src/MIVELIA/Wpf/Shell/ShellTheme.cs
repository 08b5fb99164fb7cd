/*
 * Turns the stored theme choice into a dark/light flag and fills a resource dictionary with the
 * matching "Sh."-prefixed brushes. IsDark and Save both go through ShellSettings under the "Theme"
 * key. Apply can run again on the same dictionary to switch themes. Both branches write the same
 * eighteen keys, so a switch leaves no brush behind from the other theme.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Token giao diện.
    /// </summary>
    public static class ShellTheme
    {
        public const string KeyTheme = "Theme";

        /// <summary>Giao diện tối là lựa chọn sẵn có. Đọc qua ShellSettings để ứng dụng
        /// tự quyết nơi lưu tuỳ chọn.</summary>
        public static bool IsDark
        {
            // Anything other than "Light" (case-insensitive) counts as dark: a missing value, the
            // "Dark" fallback, or any other text.
            get { return !string.Equals(ShellSettings.Get(KeyTheme, "Dark"), "Light", StringComparison.OrdinalIgnoreCase); }
        }
        public static void Save(bool dark)
        {
            ShellSettings.Set(KeyTheme, dark ? "Dark" : "Light");
        }

        public static void Apply(ResourceDictionary res, bool dark)
        {
            // Splits one ARGB value into its four bytes. For example, 0x334CC2FF gives alpha 0x33,
            // red 0x4C, green 0xC2 and blue 0xFF.
            Action<string, uint> B = (key, argb) =>
            {
                var b = new SolidColorBrush(Color.FromArgb(
                    (byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
                // Freezing makes the brush immutable before it is stored in the shared dictionary.
                b.Freeze();
                // Assigning by indexer replaces an existing entry. Elements bound with
                // DynamicResource pick up the new brush when the theme changes.
                res["Sh." + key] = b;
            };
            if (dark)
            {
                B("AppBg",      0xFF202020); B("RailBg",     0xFF1C1C1C);
                B("CardBg",     0xFF2B2B2B); B("ControlBg",  0xFF343434);
                B("InputBg",    0xFF1F1F1F); B("HeaderBg",   0xFF262626);
                B("RowAlt",     0x08FFFFFF); B("Stroke",     0xFF3A3A3A);
                B("StrokeStrong",0xFF6A6A6A);B("Scroll",     0xFF5A5A5A);
                B("Text",       0xFFFFFFFF); B("TextSecondary",0xFFC8C8C8);
                B("TextTertiary",0xFF9A9A9A);B("Accent",     0xFF4CC2FF);
                B("AccentSoft", 0x334CC2FF); B("TextOnAccent",0xFF000000);
                B("NavHover",   0xFF2D2D2D); B("NavSelected",0xFF333333);
            }
            else
            {
                B("AppBg",      0xFFF3F3F3); B("RailBg",     0xFFEBEBEB);
                B("CardBg",     0xFFFFFFFF); B("ControlBg",  0xFFFBFBFB);
                B("InputBg",    0xFFFFFFFF); B("HeaderBg",   0xFFF7F7F7);
                B("RowAlt",     0x06000000);  B("Stroke",     0xFFE0E0E0);
                B("StrokeStrong",0xFF8A8A8A);B("Scroll",     0xFFC2C2C2);
                B("Text",       0xFF1B1B1B); B("TextSecondary",0xFF5D5D5D);
                B("TextTertiary",0xFF8A8A8A);B("Accent",     0xFF0067C0);
                B("AccentSoft", 0x1F0067C0); B("TextOnAccent",0xFFFFFFFF);
                B("NavHover",   0xFFE6E6E6);  B("NavSelected",0xFFDDDDDD);
            }
        }
    }
}
