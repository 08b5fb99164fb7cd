using System.Windows;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Cổng dịch cho mọi control.
    ///
    /// <para>Gắn cặp văn bản ngay trên chính control, ShellChrome gom đủ một lần rồi
    /// đổi khi đổi ngôn ngữ:</para>
    /// <code>
    /// &lt;CheckBox Content="Trong khu vực soạn thảo" Loc.En="Within editing area" /&gt;
    /// </code>
    /// </summary>
    public static class Loc
    {
        public static readonly DependencyProperty EnProperty =
            DependencyProperty.RegisterAttached("En", typeof(string), typeof(Loc), new PropertyMetadata(null));
        public static string GetEn(DependencyObject o) { return (string)o.GetValue(EnProperty); }
        public static void SetEn(DependencyObject o, string v) { o.SetValue(EnProperty, v); }
    }
}
