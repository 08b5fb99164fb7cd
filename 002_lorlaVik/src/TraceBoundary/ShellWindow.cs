/*
 * Hosts a set of ShellPage views in one themed, borderless window with a left navigation rail, a
 * header, a status line and a command bar. The constructor loads the shell resource dictionary and
 * applies the saved light or dark palette, and OnApplyTemplate finds the template parts and wires
 * the caption, language and theme buttons. On Loaded the window builds one radio button per page,
 * records every element that carries a Loc.En translation, restores the last page index from the
 * registry and applies the current language. Checking a rail button calls ShowPage, which swaps
 * the page into the host and saves the index; SetLanguage and SetTheme redraw text or brushes in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Ellipse = System.Windows.Shapes.Ellipse;
using MIVELIA.CadHost;
using lorlaVik;

namespace TraceBoundary
{
    /// <summary>Mô tả một trang trong menu bên trái của Shell.</summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public class ShellPage : ContentControl
    {
        public string Title { get; set; } = "";
        public string TitleEn { get; set; }                                 // bản dịch; null = chữ này là Tiếng Việt
        public string NavLabel { get; set; }                                // chữ hiện ở thanh trái; mặc định dùng Title
        public string NavLabelEn { get; set; }
        public string Subtitle { get; set; } = "";
        public string SubtitleEn { get; set; }
        public string Glyph { get; set; } = "\uE8A5";
        /// <summary>
        /// Used by BuildRail as the BorderBrush of this page's rail button.
        /// </summary>
        public Brush Accent { get; set; } = new SolidColorBrush(Color.FromRgb(0x3B, 0x9E, 0xDB));
        /// <summary>
        /// Set by BuildRail to the rail radio button whose Tag holds this page's index in Pages.
        /// </summary>
        internal RadioButton Nav;
        /// <summary>
        /// Set by BuildRail to this page itself or to a ScrollViewer around it; ShowPage shows the
        /// bare page when this is still null.
        /// </summary>
        internal FrameworkElement View;
        // Mặc định: nội dung được bọc trong ScrollViewer cuộn dọc.
        // Đặt False thì nội dung trải đúng chiều rộng trang, không có thanh cuộn.
        public bool Scroll { get; set; } = true;
    }

    /// <summary>
    /// Cửa sổ vỏ chung cho mọi công cụ: khung không viền tự vẽ, thanh tiêu đề, menu trái,
    /// vùng trang, thanh lệnh dưới, công tắc ngôn ngữ và giao diện sáng/tối.
    /// Nhờ Loc.En, đổi ngôn ngữ KHÔNG còn đụng chạm gì vào XAML của từng công cụ.
    /// </summary>
    public class TbShellWindow : Window
    {
        /// <summary>
        /// The dictionary must define TbShellWindowStyle, RailNav, NavGlyph and RailLabel, because
        /// FindResource throws when a key is not found.
        /// </summary>
        public const string ShellDictionary = "/TraceBoundary;component/01.Default/Shell/ShellControls.xaml";

        /// <summary>
        /// Besides holding the bottom bar content, this object is walked by CollectAll so its
        /// Loc.En texts switch language too.
        /// </summary>
        public static readonly DependencyProperty CommandBarProperty =
            DependencyProperty.Register("CommandBar", typeof(object), typeof(TbShellWindow), new PropertyMetadata(null));

        public string AppTitle { get; set; } = "MIVELIA TBTP";
        public string AppTitleEn { get; set; }
        public string Badge { get; set; } = "TBTP";
        public string BadgeLabel { get; set; } = "";
        public string BadgeLabelEn { get; set; }

        /// <summary>
        /// Pages must be filled before Loaded: BuildRail runs once there, so a page added later
        /// gets no rail button and no Nav.
        /// </summary>
        public ObservableCollection<ShellPage> Pages { get; }
        public object CommandBar { get => GetValue(CommandBarProperty); set => SetValue(CommandBarProperty, value); }

        public bool IsVietnamese => _vie;
        public bool IsDark => _dark;
        public int PageIndex => _page;
        private bool _dark;
        private bool _vie;
        public event EventHandler LanguageChanged;
        public event EventHandler ThemeChanged;

        private Border _root;
        private StackPanel _rail;
        private ContentPresenter _pageHost;
        private TextBlock _appTitle, _version, _badge, _badgeLabel, _pageTitle, _pageSubtitle, _status, _langLabel, _themeLabel, _themeGlyph;
        private Ellipse _statusDot;
        private Button _max;
        private int _page = -1;
        private string _statusVi = "", _statusEn = "";
        /// <summary>
        /// Keyed by element, valued with the Vietnamese text it had when first collected, so
        /// switching back to Vietnamese can restore it after English overwrote it.
        /// </summary>
        private readonly Dictionary<DependencyObject, string> _viText = new Dictionary<DependencyObject, string>();

        public TbShellWindow()
        {
            // Merged first because the window style read on the next line lives in this
            // dictionary.
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(ShellDictionary, UriKind.Relative)
            });
            Style = (Style)FindResource("TbShellWindowStyle");

            // Theme and language are read once here; afterwards only SetTheme and SetLanguage
            // change them.
            _dark = ShellTheme.IsDark;
            _vie = Defs.Vie();
            ShellTheme.Apply(Resources, _dark);

            Width = 940; Height = 680;
            MinWidth = 640; MinHeight = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // A missing or unreadable icon is ignored and the window keeps its default icon.
            try
            {
                Icon = BitmapFrame.Create(new Uri(
                    "pack://application:,,,/TraceBoundary;component/Resources/icon.ico"));
            }
            catch { }

            Pages = new ObservableCollection<ShellPage>();

            Loaded += OnShellLoaded;
            // Shrinks the default 940x680 to fit small screens, e.g. a 900x700 work area gives
            // Width 880 while Height stays 680.
            SourceInitialized += (s, e) =>
            {
                // Giới hạn vào vùng làm việc, chừa 20px.
                Rect w = SystemParameters.WorkArea;
                if (Width > w.Width - 20) Width = w.Width - 20;
                if (Height > w.Height - 20) Height = w.Height - 20;
            };
            // Keeps the root margin and the maximize glyph in step with the window state, however
            // it was changed.
            StateChanged += (s, e) => UpdateMaxState();
            PreviewKeyDown += (s, e) =>
            {
                // Marking the key handled stops Escape from reaching the focused control after the
                // window closes.
                if (e.Key == System.Windows.Input.Key.Escape && CloseOnEscape)
                {
                    e.Handled = true;
                    Close();
                }
            };
        }

        public bool CloseOnEscape { get; set; } = true;
        /// <summary>
        /// When empty, ShowPage does not save the page index and OnShellLoaded does not restore it.
        /// </summary>
        public string RegistryKey { get; set; } = "";     // nhớ trang đang mở giữa các lần

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // T yields null for a missing part or a part of another type, so each part below may
            // be null.
            _root         = T<Border>("PART_Root");
            _rail         = T<StackPanel>("PART_Rail");
            _pageHost     = T<ContentPresenter>("PART_Page");
            _appTitle     = T<TextBlock>("PART_AppTitle");
            _version      = T<TextBlock>("PART_Version");
            _badge        = T<TextBlock>("PART_Badge");
            _badgeLabel   = T<TextBlock>("PART_BadgeLabel");
            _pageTitle    = T<TextBlock>("PART_PageTitle");
            _pageSubtitle = T<TextBlock>("PART_PageSubtitle");
            _status       = T<TextBlock>("PART_Status");
            _statusDot    = T<Ellipse>("PART_StatusDot");
            _langLabel    = T<TextBlock>("PART_LanguageLabel");
            _themeLabel   = T<TextBlock>("PART_ThemeLabel");
            _themeGlyph   = T<TextBlock>("PART_ThemeGlyph");
            _max          = T<Button>("PART_Max");

            Button min = T<Button>("PART_Min");
            if (min != null) min.Click += (s, e) => WindowState = WindowState.Minimized;
            // Toggles between maximized and normal; UpdateMaxState then runs through StateChanged.
            if (_max != null) _max.Click += (s, e) => WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            Button close = T<Button>("PART_Close");
            if (close != null) close.Click += (s, e) => Close();
            Button lang = T<Button>("PART_Language");
            if (lang != null) lang.Click += (s, e) => SetLanguage(!_vie);
            Button theme = T<Button>("PART_Theme");
            if (theme != null) theme.Click += (s, e) => SetTheme(!_dark);

            // Shows "v" followed by Build.Date in yyyy.MM.dd form.
            if (_version != null) _version.Text = "v" + Build.Date.ToString("yyyy.MM.dd");
        }

        private TPart T<TPart>(string n) where TPart : class => GetTemplateChild(n) as TPart;

        private void OnShellLoaded(object sender, RoutedEventArgs e)
        {
            // BuildRail has to run first, since it creates the Nav buttons and Views that the
            // restore step and CollectAll rely on.
            BuildRail();
            CollectAll();

            int restore = 0;
            if (!string.IsNullOrEmpty(RegistryKey))
                int.TryParse(Regs.Get(RegistryKey, GetType().Name + "Page", "0", RegTFType.YesNo), out restore);
            // A stale index, e.g. 5 saved when only 3 pages exist now, falls back to the first
            // page.
            if (restore < 0 || restore >= Pages.Count) restore = 0;

            ApplyLanguage();
            // Checking the button raises Checked, which calls ShowPage; language is applied first
            // so the header opens in the current language.
            if (Pages.Count > 0) Pages[restore].Nav.IsChecked = true;
            // Keeps a status that code set before loading instead of replacing it with the
            // default.
            if (_statusVi.Length == 0) SetStatus("Sẵn sàng.", "Ready.");
            UpdateMaxState();
        }

        private void BuildRail()
        {
            if (_rail == null) return;
            // Clearing first means a second call rebuilds the rail instead of adding duplicate
            // buttons.
            _rail.Children.Clear();
            Style navStyle   = (Style)FindResource("RailNav");
            Style glyphStyle = (Style)FindResource("NavGlyph");
            Style labelStyle = (Style)FindResource("RailLabel");

            for (int i = 0; i < Pages.Count; i++)
            {
                ShellPage p = Pages[i];
                var label = new TextBlock { Style = labelStyle };
                var nav = new RadioButton
                {
                    Style = navStyle,
                    Tag = i,
                    BorderBrush = p.Accent,
                    Content = new StackPanel
                    {
                        Children =
                        {
                            new TextBlock { Style = glyphStyle, Text = p.Glyph },
                            label
                        }
                    }
                };
                // The handler reads the index back from the sender's Tag, so every button shows
                // its own page rather than a shared loop variable.
                nav.Checked += (s, e) => ShowPage((int)((FrameworkElement)s).Tag);
                p.Nav = nav;

                ShellPage holder = p;
                // Vùng hiển thị của trang: bọc trong ScrollViewer cuộn dọc, hoặc
                // đặt trực tiếp khi Scroll=False để nội dung trải đúng vùng cửa sổ.
                System.Windows.Controls.ContentControl viewHost;
                // With Scroll off, the page is hosted directly and stretches to the page area's
                // width and height.
                if (!p.Scroll)
                {
                    viewHost = p;
                }
                else
                {
                    viewHost = new ScrollViewer
                    {
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        Content = p
                    };
                }
                holder.View = viewHost;
                _rail.Children.Add(nav);
            }
        }

        /// <summary>
        /// Ignores out-of-range indexes. When called from code, checking the button raises Checked,
        /// which re-enters ShowPage once; the IsChecked test stops further recursion, and radio
        /// buttons sharing the rail panel uncheck each other.
        /// </summary>
        public void ShowPage(int idx)
        {
            if (idx < 0 || idx >= Pages.Count) return;
            _page = idx;
            if (Pages[idx].Nav != null && !Pages[idx].Nav.IsChecked.GetValueOrDefault())
                Pages[idx].Nav.IsChecked = true;
            // Falls back to the page itself when BuildRail has not set a View.
            if (_pageHost != null) _pageHost.Content = Pages[idx].View ?? (object)Pages[idx];
            UpdateHeader();
            // The index is written on every page change, so the next window opens on the last page
            // shown.
            if (!string.IsNullOrEmpty(RegistryKey))
                Regs.Set(RegistryKey, GetType().Name + "Page", idx.ToString(), RegTFType.YesNo);
        }

        private void UpdateHeader()
        {
            // Returns early while no page has been shown yet, since _page starts at -1.
            if (_page < 0 || _page >= Pages.Count || _pageTitle == null) return;
            ShellPage p = Pages[_page];
            _pageTitle.Text = T(p.Title, p.TitleEn);
            _pageSubtitle.Text = T(p.Subtitle, p.SubtitleEn);
            // The subtitle is hidden when it is empty in the current language.
            _pageSubtitle.Visibility = string.IsNullOrEmpty(_pageSubtitle.Text)
                ? Visibility.Collapsed : Visibility.Visible;
        }

        // Cửa sổ "không viền" thật sự: chế độ phóng to vẫn hiện chữ nhật gốc (Windows luôn làm vậy),
        // nên mép sẽ bị cắt vuông. Chừa lề bằng Margin = vùng bóng để viền bo tròn còn nguyên.
        private void UpdateMaxState()
        {
            bool max = WindowState == WindowState.Maximized;
            if (_root != null)
                _root.Margin = max ? new Thickness(7) : new Thickness(0);
            if (_max != null) _max.Content = max ? "\uE923" : "\uE922";   // bung lại / phóng to
        }

        public void SetStatus(string vi, string en, bool warn = false)
        {
            // A null English text falls back to the Vietnamese one; both are kept so ApplyLanguage
            // can redraw the status after a language switch.
            _statusVi = vi ?? ""; _statusEn = en ?? _statusVi;
            if (_status != null) _status.Text = T(_statusVi, _statusEn);
            if (_statusDot != null)
                _statusDot.Fill = new SolidColorBrush(warn ? Color.FromRgb(0xD1, 0x86, 0x16) : Color.FromRgb(0x2E, 0xA0, 0x43));
        }

        /// <summary>Hiện cửa sổ modal qua CadHost.</summary>
        public bool? ShowInAcad() => CadHost.ShowModalWindow(this);

        /// <summary>
        /// English is used only when Vietnamese is off and en is non-empty, e.g. T("Sáng", "Light")
        /// gives "Light" in English mode while T("Sáng", null) still gives "Sáng"; a null vi gives
        /// "".
        /// </summary>
        public string T(string vi, string en) => (!_vie && !string.IsNullOrEmpty(en)) ? en : (vi ?? "");

        // ---- Đa ngôn ngữ ----

        public void CollectAll()
        {
            // Pages are walked separately because at most one of them is inside the window at a
            // time.
            Collect(this);
            foreach (ShellPage p in Pages) Collect(p);
            DependencyObject cmd = CommandBar as DependencyObject;
            // Because Remember skips elements it already knows, calling this again records only
            // newly added ones.
            if (cmd != null) Collect(cmd);
        }

        private void Collect(DependencyObject root)
        {
            Remember(root);
            // The logical tree is used, so only elements declared as logical children are reached.
            foreach (object child in LogicalTreeHelper.GetChildren(root))
            {
                DependencyObject d = child as DependencyObject;
                if (d != null) Collect(d);
            }
        }

        private void Remember(DependencyObject d)
        {
            // Only elements carrying Loc.En are recorded, and the first captured text wins.
            // HeaderedContentControl is tested before ContentControl because it derives from it,
            // and non-string headers or content are not recorded.
            if (Loc.GetEn(d) == null || _viText.ContainsKey(d)) return;
            TextBlock tb = d as TextBlock;
            if (tb != null) { _viText[d] = tb.Text; return; }
            HeaderedContentControl hc = d as HeaderedContentControl;
            if (hc != null && hc.Header is string) { _viText[d] = (string)hc.Header; return; }
            ContentControl cc = d as ContentControl;
            if (cc != null && cc.Content is string) _viText[d] = (string)cc.Content;
        }

        private void ApplyLanguage()
        {
            foreach (var kv in _viText)
            {
                // Elements are only recorded when Loc.En is set, so the English side always exists
                // here.
                string s = _vie ? kv.Value : Loc.GetEn(kv.Key);
                if (kv.Key is TextBlock) ((TextBlock)kv.Key).Text = s;
                else if (kv.Key is HeaderedContentControl) ((HeaderedContentControl)kv.Key).Header = s;
                else if (kv.Key is ContentControl) ((ContentControl)kv.Key).Content = s;
            }
            Title = T(AppTitle, AppTitleEn);
            if (_appTitle != null) _appTitle.Text = Title;
            if (_badge != null) _badge.Text = Badge;
            if (_badgeLabel != null) _badgeLabel.Text = T(BadgeLabel, BadgeLabelEn);
            if (_langLabel != null) _langLabel.Text = _vie ? "Tiếng Việt" : "English";
            for (int i = 0; i < Pages.Count; i++)
            {
                ShellPage p = Pages[i];
                // The label is the second child of the StackPanel BuildRail made; when NavLabel is
                // empty the Title pair is used for both languages.
                var stack = p.Nav?.Content as StackPanel;
                if (stack != null && stack.Children.Count > 1 && stack.Children[1] is TextBlock tb)
                    tb.Text = T(string.IsNullOrEmpty(p.NavLabel) ? p.Title : p.NavLabel,
                                string.IsNullOrEmpty(p.NavLabel) ? p.TitleEn : p.NavLabelEn);
            }
            ApplyThemeLabels();
            UpdateHeader();
            // Redraws the stored status pair in the new language.
            if (_status != null && _statusVi.Length > 0) _status.Text = T(_statusVi, _statusEn);
        }

        public void SetLanguage(bool vie)
        {
            // Same language is a no-op, so no registry write and no event.
            if (vie == _vie) return;
            _vie = vie;
            // Saved as "VIE" or "ENG" under the shared shell registry path.
            Regs.Set(ShellTheme.RegPath, "Language", vie ? "VIE" : "ENG", RegTFType.YesNo);
            ApplyLanguage();
            // The event lets tools update text that Loc.En does not cover.
            if (LanguageChanged != null) LanguageChanged(this, EventArgs.Empty);
        }

        public void SetTheme(bool dark)
        {
            // Same theme is a no-op, so the brushes are not rebuilt.
            if (dark == _dark) return;
            _dark = dark;
            ShellTheme.Save(dark);
            // Replaces every Sh.* brush in this window's resources with the other palette.
            ShellTheme.Apply(Resources, dark);
            ApplyThemeLabels();
            if (ThemeChanged != null) ThemeChanged(this, EventArgs.Empty);
        }

        private void ApplyThemeLabels()
        {
            if (_themeLabel != null) _themeLabel.Text = _dark ? T("Tối", "Dark") : T("Sáng", "Light");
            if (_themeGlyph != null) _themeGlyph.Text = _dark ? "\uE708" : "\uE706";
        }
    }
}
