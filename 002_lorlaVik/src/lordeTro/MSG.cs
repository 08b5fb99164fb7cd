/*
 * Shows the custom lhMessageBox dialog in place of the standard message box, and opens files or
 * links through the shell. The enum overload maps a MessageBoxButton choice to button captions,
 * calls the string overload, and parses the caption that was clicked back into a MessageBoxResult.
 * Static fields carry the license flag and button colours into the dialog, which reads them when
 * it loads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace lordeTro
{
    public static class MSG
    {
        /// <summary>
        /// Read by lhMessageBox on load to show the registered sticker and choose its colour.
        /// </summary>
        public static bool HasLics = false;
        /// <summary>
        /// Button foregrounds for the next dialog only; the string Show resets all three to white
        /// after the dialog closes.
        /// </summary>
        public static System.Windows.Media.Brush BTN1Foreground = System.Windows.Media.Brushes.White;
        public static System.Windows.Media.Brush BTN2Foreground = System.Windows.Media.Brushes.White;
        public static System.Windows.Media.Brush BTN3Foreground = System.Windows.Media.Brushes.White;
        /// <summary>
        /// Opens filename with the shell's default handler; disposing the Process object does not
        /// close the program it started.
        /// </summary>
        public static void Start(string filename)
        {
            using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
            {
                proc.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = filename
                };
                proc.Start();
            }
        }

        /// <summary>
        /// Show Message
        /// <para>msb = OK: OK</para>
        /// <para>msb = OKCancel: OK, Cancel</para>
        /// <para>msb = YesNoCancel: Yes, No, Cancel</para>
        /// </summary>
        /// <param name="message">Nội dung</param>
        /// <param name="title1">Tieu de</param>
        /// <param name="msb">msb</param>
        /// <param name="img">img</param>
        /// <returns></returns>
        public static System.Windows.MessageBoxResult Show(string message, string title1 = "", System.Windows.MessageBoxButton msb = System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage img = System.Windows.MessageBoxImage.None)
        {
            string ret = "Cancel";
            switch (msb)
            {
                case System.Windows.MessageBoxButton.OK: ret = Show(message, title1, "OK", "", ""); break;
                case System.Windows.MessageBoxButton.YesNoCancel: ret = Show(message, title1, "Yes", "No", "Cancel"); break;
                case System.Windows.MessageBoxButton.OKCancel: ret = Show(message, title1, "OK", "Cancel"); break;
                case System.Windows.MessageBoxButton.YesNo: ret = Show(message, title1, "Yes", "No"); break;
                // Values outside the four named choices get a single OK button.
                default: ret = Show(message, title1, "OK", ""); break;
            }
            MessageBoxResult mbr = System.Windows.MessageBoxResult.OK;

            // Example: clicking Yes gives "Yes", which parses to MessageBoxResult.Yes. Closing
            // with Escape leaves ButtonClicked empty, so TryParse fails and the result becomes
            // None, not the OK set above.
            Enum.TryParse(ret, out mbr);
            return mbr;
        }
        public static string Show(string message, string title1, string btn1, string btn2 = "", string btn3 = "")
        {
            // Each call builds a new window, so the click handlers added below never pile up
            // across calls.
            var mg = new lhMessageBox();
            {
                mg.Message.Text = message;
                // An empty title keeps the title bar's existing caption.
                if (title1 != "") mg.TitleBar.lbToc.Content = title1;

                if (btn1 != "")
                {
                    mg.btnYes.Visibility = Visibility.Visible;
                    mg.btnYes.Content = btn1;
                    mg.btnYes.Click += (s1, e1) => { mg.ButtonClicked = btn1; mg.Close(); };
                }
                else
                {
                    // Width 0 is needed because a Hidden element still reserves layout space; with
                    // it, the unused button takes no room.
                    mg.btnYes.Visibility = Visibility.Hidden;
                    mg.btnYes.Width = 0;
                }
                if (btn2 != "")
                {
                    mg.btnNo.Visibility = Visibility.Visible;
                    mg.btnNo.Content = btn2;
                    mg.btnNo.Click += (s1, e1) => { mg.ButtonClicked = btn2; mg.Close(); };
                }
                else
                {
                    mg.btnNo.Visibility = Visibility.Hidden;
                    mg.btnNo.Width = 0;
                }
                if (btn3 != "")
                {
                    mg.btnExit.Visibility = Visibility.Visible;
                    mg.btnExit.Content = btn3;
                    mg.btnExit.Click += (s1, e1) => { mg.ButtonClicked = btn3; mg.Close(); };
                }
                else
                {
                    mg.btnExit.Visibility = Visibility.Hidden;
                    mg.btnExit.Width = 0;
                }
                // Blocks until a button handler, Escape or another close path shuts the window;
                // ButtonClicked stays empty unless a button set it.
                mg.ShowDialog();
            }
            BTN1Foreground = System.Windows.Media.Brushes.White;
            BTN2Foreground = System.Windows.Media.Brushes.White;
            BTN3Foreground = System.Windows.Media.Brushes.White;
            return mg.ButtonClicked;
        }
    }
}
