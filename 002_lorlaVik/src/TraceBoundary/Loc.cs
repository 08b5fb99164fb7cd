using System.Windows;

namespace TraceBoundary
{
    /// <summary>
    /// Gắn bản dịch Tiếng Anh vào thuộc tính ngôn ngữ gốc của app bằng attached property:
    ///   Text="Số hiệu (Sheet No.)"  và  xmlns:l="clr-namespace:TraceBoundary"
    ///                                  l:Loc.En="Sheet No."
    /// Shell tự đổi giữa Text và En khi bấm nút ngôn ngữ.
    /// </summary>
    public static class Loc
    {
        /// <summary>
        /// Null means the element has no English text. Only elements with a non-null value are
        /// recorded and switched by the shell when the language changes.
        /// </summary>
        public static readonly DependencyProperty EnProperty =
            DependencyProperty.RegisterAttached("En", typeof(string), typeof(Loc), new PropertyMetadata(null));

        public static string GetEn(DependencyObject o) => (string)o.GetValue(EnProperty);
        public static void SetEn(DependencyObject o, string v) => o.SetValue(EnProperty, v);
    }
}
