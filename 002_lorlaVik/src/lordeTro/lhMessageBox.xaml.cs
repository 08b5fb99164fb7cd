/*
 * Code-behind for the dialog used by MSG.Show. On load it applies the license sticker, the button
 * colours and title-bar dragging, and its handlers close the window, copy the message text or
 * store the interface language. The caller reads ButtonClicked after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace lordeTro
{
    /// <summary>
    /// Interaction logic for lhMessageBox.xaml
    /// </summary>
    public partial class lhMessageBox : Window
    {
        /// <summary>
        /// Registry path for the Language value; it must match Defs.kpath for Defs.Vie to see the
        /// choice made here.
        /// </summary>
        public string kpath = "MIVELIA\\LTARC\\";
        /// <summary>
        /// Empty until a button sets it; MSG.Show parses it into a MessageBoxResult.
        /// </summary>
        public string ButtonClicked = "";
        
        public lhMessageBox()
        {
            this.InitializeComponent();
        }
        public lhMessageBox(System.Windows.MessageBoxButton btns = System.Windows.MessageBoxButton.YesNoCancel)
        {
            this.InitializeComponent();
        }

        private void bExit_Click(object sender, RoutedEventArgs e)
        {
            this.ButtonClicked = "Cancel";
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = true;
        }
        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets the window be dragged by its title bar.
            this.TitleBar.gbMain.MouseLeftButtonDown += Grid_MouseDown;
            this.TitleBar.BD1.CornerRadius = new CornerRadius(0, 0, 5, 5);
            // Reads the static MSG fields, which must be set before the window is shown.
            this.StickerRegistered.Visibility = MSG.HasLics ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.Sticker.Fill = MSG.HasLics ? System.Windows.Media.Brushes.LimeGreen : System.Windows.Media.Brushes.Red;            
            this.btnYes.Foreground = MSG.BTN1Foreground;
            this.btnNo.Foreground = MSG.BTN2Foreground;
            this.btnExit.Foreground = MSG.BTN3Foreground;
            // Topmost keeps the dialog above the host application's windows.
            this.Topmost = true;
            this.DataContext = this;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           this.Close();
        }
       
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) this.DragMove();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window without setting ButtonClicked.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }


        private void lbSettings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        private void Message_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the message copies it; clipboard errors, such as the clipboard being
                // held by another process, are ignored.
                System.Windows.Clipboard.SetText(this.Message.Text);
            }
            catch { }
        }

        private void LanENG_Click(object sender, RoutedEventArgs e)
        {
            // Stores the choice that Defs.Vie reads; text already on screen is not changed by this
            // handler.
            lorlaVik.Regs.Set(kpath, "Language", "ENG", lorlaVik.RegTFType.YesNo);
        }

        private void LanVIE_Click(object sender, RoutedEventArgs e)
        {
            lorlaVik.Regs.Set(kpath, "Language", "VIE", lorlaVik.RegTFType.YesNo);
        }
    }
}
