/*
 * A WPF user control whose labels sit in a grid and which binds to itself by setting DataContext
 * to this. The constructor copies the named XAML elements into public fields so callers can reach
 * the grid and labels directly. Clicking one of two language labels writes the chosen language to
 * the registry. The language widgets collapse to zero width when IncludesLanguages is false, and
 * the language label alone also collapses when the control is narrower than 200. The property
 * setters only store values and raise no change notification.
 */
using lorlaVik;
using lordeTro;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace lordeTro
{
    /// <summary>
    /// Interaction logic for DarkStatus.xaml
    /// </summary>
    public partial class DarkStatus : UserControl
    {
        private string toc;
        public string Toc { get => toc; set => toc = value; }

        private string textString;
        public string TextString { get => textString; set => textString = value; }

        private string shortCut;
        public string ShortCut { get => shortCut; set => shortCut = value; }

        private string extra;
        public string Extra { get => extra; set => extra = value; }

        private Grid gMain;
        public Grid GMain { get => gMain; set => gMain = value; }

        private bool includesLanguages;
        public bool IncludesLanguages { get => includesLanguages; set => includesLanguages = value; }

        private bool exNotVisibility;
        public bool ExNotVisibility { get => exNotVisibility; set => exNotVisibility = value; }

        private bool notMarginExtraRow;
        public bool NotMarginExtraRow { get => notMarginExtraRow; set => notMarginExtraRow = value; }

        public Label lbToc;
        public Label lbStatus;
        public Label lbShortCut;
        public Label lbExtra;

        private Visibility exVisibility;
        public Visibility ExVisibility { get => exVisibility; set => exVisibility = value; }
        private Visibility titleVisibility;
        public Visibility TitleVisibility { get => titleVisibility; set => titleVisibility = value; }
        private Visibility scVisibility;
        public Visibility ShortCutVisibility { get => scVisibility; set => scVisibility = value; }

        public DarkStatus()
        {
            InitializeComponent();
            // In the designer the constructor returns before the public fields and DataContext are
            // set, so they stay null there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            GMain = gbMain;
            lbToc = mlbToc;
            lbStatus = mlbStatus;
            lbShortCut = mlbShortCut;
            lbExtra = mlbExtra;
            DataContext = this;
        }
        /// <summary>
        /// With last false the first row collapses, otherwise the final one, by setting its height
        /// to zero; the grid needs at least one row definition.
        /// </summary>
        public void HideExtraRow(bool last)
        {
            gbMain.RowDefinitions[last == false ? 0 : gbMain.RowDefinitions.Count - 1].Height = new GridLength(0);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void LanENG_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores ENG under the Language value of that registry key; the VIE handler below
            // writes VIE to the same place.
            Regs.Set("MIVELIA\\LTARC\\", "Language", "ENG", RegTFType.YesNo);
        }

        private void LanVIE_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Regs.Set("MIVELIA\\LTARC\\", "Language", "VIE", RegTFType.YesNo);
        }

        private void gbMain_Loaded(object sender, RoutedEventArgs e)
        {
            // This is checked once, when the grid loads, so IncludesLanguages has to be set before
            // then to hide the language widgets.
            if (!IncludesLanguages)
            {
                mlbLan.Width = 0;
                LanVIE.Width = 0;
                LanENG.Width = 0;
            }
        }

        private void gbMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IncludesLanguages)
            {
                // Only the language label collapses here, and only when languages are included;
                // LanVIE and LanENG keep their width.
                if (ActualWidth < 200)
                {
                    mlbLan.Width = 0;
                }
            }
        }
    }
}
