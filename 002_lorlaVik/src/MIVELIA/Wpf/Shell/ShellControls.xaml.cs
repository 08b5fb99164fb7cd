using System.Windows;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Thư viện style dùng chung. Mỗi cửa sổ gộp mình vào:
    ///   <c>Resources.MergedDictionaries.Add(new ShellControls())</c>
    /// rồi tham chiếu style bằng {StaticResource InputBox}, {DynamicResource Sh.Text}...
    /// </summary>
    public partial class ShellControls : ResourceDictionary
    {
        public ShellControls()
        {
            // Every new instance loads its own copy of the styles from the XAML.
            InitializeComponent();
        }
    }
}
