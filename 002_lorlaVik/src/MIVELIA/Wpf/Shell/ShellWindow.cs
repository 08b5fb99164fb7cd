/*
 * Builds the window chrome around a list of ShellPage objects and keeps its language, theme and
 * open page in step with the stored settings. The constructor merges the shared styles, reads the
 * saved theme and language, and applies the theme brushes. OnApplyTemplate finds the named
 * template parts and wires the caption, language and theme buttons. When the window has loaded, it
 * builds one rail button per page, records the Vietnamese text of elements marked with Loc.En,
 * renders the current language and opens the restored page. Pages must be in Pages before Loaded,
 * because the rail is built only then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Ellipse = System.Windows.Shapes.Ellipse;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Chrome của cửa sổ: ô header, thanh điều hướng dọc, khu nội dung. AppTitle /
    /// Badge / BadgeLabel là thuộc tính để từng app tự đặt; mặc định là "MIVELIA".
    /// </summary>
    public class ShellWindow : Window
    {
        /// <summary>
        /// Any object placed here is walked by CollectAll if it is a DependencyObject, so its
        /// Loc.En markers are translated with the rest.
        /// </summary>
        public static readonly DependencyProperty CommandBarProperty =
            DependencyProperty.Register("CommandBar", typeof(object), typeof(ShellWindow));

        public object CommandBar
        {
            get { return GetValue(CommandBarProperty); }
            set { SetValue(CommandBarProperty, value); }
        }

        public string AppTitle { get; set; }
        public string AppTitleEn { get; set; }
        public string Badge { get; set; }
        public string BadgeLabel { get; set; }
        public string BadgeLabelEn { get; set; }
        /// <summary>
        /// When this is empty, the open page is neither restored nor saved. Otherwise the setting
        /// name is "&lt;RegistryKey&gt;.&lt;runtime type name&gt;Page". For example, "Mv" on a
        /// subclass MainWin gives "Mv.MainWinPage".
        /// </summary>
        public string RegistryKey { get; set; }
        public bool CloseOnEscape { get; set; }

        bool _dark, _vie;
        Border _root;
        StackPanel _rail;
        ContentPresenter _pageHost;
        TextBlock _appTitle, _version, _badge, _badgeLabel, _pageTitle, _pageSubtitle,
                  _status, _langLabel, _themeLabel, _themeGlyph;
        Ellipse _statusDot;
        Button _max;
        /// <summary>
        /// The status pair is kept so that ApplyLanguage can show it again in the other language.
        /// </summary>
        string _statusVi = "", _statusEn = "";
        /// <summary>
        /// The value stays -1 until ShowPage accepts an index. UpdateHeader ignores -1.
        /// </summary>
        int _page = -1;

        /// <summary>Text gốc tiếng Việt của từng thành phần đã đánh dấu Loc.En.</summary>
        readonly Dictionary<DependencyObject, string> _viText = new Dictionary<DependencyObject, string>();

        public ShellWindow()
        {
            AppTitle = "MIVELIA"; Badge = "MIVELIA"; BadgeLabel = ""; RegistryKey = "";
            CloseOnEscape = true;

            // The merge must come first, because the style lookup on the next line searches the
            // merged dictionary.
            Resources.MergedDictionaries.Add(new ShellControls());
            Style = (Style)FindResource("ShellWindowStyle");
            // These virtual loads run inside the base constructor, so an override runs before the
            // derived class's constructor body.
            _dark = LoadDark();
            _vie = LoadVietnamese();
            // Theme brushes go into this window's own Resources. SetTheme later overwrites them
            // there.
            ShellTheme.Apply(Resources, _dark);

            Width = 940; Height = 680; MinWidth = 640; MinHeight = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Pages = new ObservableCollection<ShellPage>();

            Loaded += OnShellLoaded;
    // Đừng tràn khỏi màn hình trên màn hình nhỏ mà vẫn để lại viền
            SourceInitialized += (s, e) =>
            {
                // Shrinks the starting size to the work area minus 20. For example, on an 800x600
                // work area the size becomes 780x580, which is still above the 640x420 minimum.
                var wa = SystemParameters.WorkArea;
                if (Width  > wa.Width  - 20) Width  = wa.Width  - 20;
                if (Height > wa.Height - 20) Height = wa.Height - 20;
            };
            StateChanged += (s, e) => UpdateMaxState();
            PreviewKeyDown += (s, e) =>
            {
                // Handling the key in the preview phase stops the Escape press from reaching the
                // focused control once the window closes.
                if (e.Key == Key.Escape && CloseOnEscape) { e.Handled = true; Close(); }
            };
        }

        // Nơi đọc/ghi lựa chọn giao diện. Mặc định là Registry; sản phẩm khác
     // Có thể override để lưu vào nơi riêng của mình.
        protected virtual bool LoadDark() { return ShellTheme.IsDark; }
        protected virtual void SaveDark(bool dark) { ShellTheme.Save(dark); }

        protected virtual bool LoadVietnamese()
        {
            // Any value except "ENG" (case-insensitive) means Vietnamese, including a missing
            // setting.
            return !string.Equals(ShellSettings.Get("Language", "VIE"),
                                  "ENG", StringComparison.OrdinalIgnoreCase);
        }
        protected virtual void SaveVietnamese(bool vie)
        {
            ShellSettings.Set("Language", vie ? "VIE" : "ENG");
        }

        // Trang đang mở — mỗi app giữ một key riêng nên không tranh nhau.
        protected virtual string LoadPage(string key, string name)
        {
            // The fallback "0" makes a first run open the first page.
            return ShellSettings.Get(key + "." + name, "0");
        }
        protected virtual void SavePage(string key, string name, string value)
        {
            ShellSettings.Set(key + "." + name, value);
        }

        /// <summary>
        /// Nhãn phiên bản hiển thị ở thanh trên cùng. Mặc định null, khi đó nhãn bị giấu đi.
        /// </summary>
        protected virtual string VersionText
        {
            // Returning null or empty collapses the version label in OnApplyTemplate. A subclass
            // overrides this to show a version.
            get { return null; }
        }

        public ObservableCollection<ShellPage> Pages { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A part missing from the template, or of another type, comes back as null. Every
            // later use of these fields checks for null first.
            _root        = T<Border>("PART_Root");
            _rail        = T<StackPanel>("PART_Rail");
            _pageHost    = T<ContentPresenter>("PART_Page");
            _appTitle    = T<TextBlock>("PART_AppTitle");
            _version     = T<TextBlock>("PART_Version");
            _badge       = T<TextBlock>("PART_Badge");
            _badgeLabel  = T<TextBlock>("PART_BadgeLabel");
            _pageTitle   = T<TextBlock>("PART_PageTitle");
            _pageSubtitle= T<TextBlock>("PART_PageSubtitle");
            _status      = T<TextBlock>("PART_Status");
            _statusDot   = T<Ellipse>("PART_StatusDot");
            _langLabel   = T<TextBlock>("PART_LanguageLabel");
            _themeLabel  = T<TextBlock>("PART_ThemeLabel");
            _themeGlyph  = T<TextBlock>("PART_ThemeGlyph");
            _max         = T<Button>("PART_Max");

            var mn = T<Button>("PART_Min");
            if (mn != null) mn.Click += delegate { WindowState = WindowState.Minimized; };
            if (_max != null) _max.Click += delegate
                { WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized; };
            var cl = T<Button>("PART_Close");
            if (cl != null) cl.Click += delegate { Close(); };

            var lang = T<Button>("PART_Language");
            if (lang != null) lang.Click += delegate { SetLanguage(!_vie); };
            var th = T<Button>("PART_Theme");
            if (th != null) th.Click += delegate { SetTheme(!_dark); };

            if (_version != null)
            {
                var v = VersionText;
                _version.Text = v ?? "";
                if (string.IsNullOrEmpty(v)) _version.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The "as" cast yields null rather than throwing when the part has a different type.
        /// </summary>
        TElement T<TElement>(string n) where TElement : class { return GetTemplateChild(n) as TElement; }

        void OnShellLoaded(object sender, RoutedEventArgs e)
        {
            BuildRail();
            CollectAll();

            // A value that fails to parse leaves restore at 0. An out-of-range index is reset as
            // well: a saved "5" with three pages opens page 0.
            int restore = 0;
            if (!string.IsNullOrEmpty(RegistryKey))
                int.TryParse(LoadPage(RegistryKey, GetType().Name + "Page"), out restore);
            if (restore < 0 || restore >= Pages.Count) restore = 0;

            // The language is applied first so the rail labels are filled before the restored page
            // shows. Checking the radio button fires Checked, which calls ShowPage to set the
            // header and save the index.
            ApplyLanguage();
            if (Pages.Count > 0) Pages[restore].Nav.IsChecked = true;
            // The default status is set only when no status was set before loading.
            if (_statusVi.Length == 0) SetStatus("Sẵn sàng.", "Ready.");
            UpdateMaxState();
        }

        void BuildRail()
        {
            if (_rail == null) return;
            _rail.Children.Clear();
            var navStyle   = (Style)FindResource("RailNav");
            var glyphStyle = (Style)FindResource("NavGlyph");
            var labelStyle = (Style)FindResource("RailLabel");

            for (int i = 0; i < Pages.Count; i++)
            {
                var page = Pages[i];
                var lbl = new TextBlock { Style = labelStyle };
                // Tag carries the page index for the Checked handler. RadioButtons that share a
                // parent panel form one group in WPF, so checking one unchecks the others.
                var radio = new RadioButton
                {
                    Style = navStyle,
                    Tag = i,
                    BorderBrush = page.Accent,
                    Content = new StackPanel
                    {
                        Children =
                        {
                            new TextBlock { Style = glyphStyle, Text = page.Glyph },
                            lbl
                        }
                    }
                };
                radio.Checked += delegate(object s, RoutedEventArgs e) { ShowPage((int)((FrameworkElement)s).Tag); };
                page.Nav = radio;
                // Trang tự quyết định có cuộn hay không.
                page.View = page.Scroll
                    ? (FrameworkElement)new ScrollViewer
                      {
                          VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                          HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                          Content = page
                      }
                    : page;
                _rail.Children.Add(radio);
            }
        }

        public void ShowPage(int idx)
        {
            // Out-of-range indexes are ignored silently, and _page keeps its old value.
            if (idx < 0 || idx >= Pages.Count) return;
            _page = idx;
            // When ShowPage is reached from the radio's Checked event, the button is already
            // checked, so setting it again does not call ShowPage a second time.
            if (Pages[idx].Nav != null) Pages[idx].Nav.IsChecked = true;
            // Before BuildRail runs, View is null and the page itself is hosted.
            if (_pageHost != null) _pageHost.Content = Pages[idx].View ?? Pages[idx];
            UpdateHeader();
            if (!string.IsNullOrEmpty(RegistryKey))
                SavePage(RegistryKey, GetType().Name + "Page", idx.ToString());
        }

        void UpdateHeader()
        {
            if (_page < 0 || _page >= Pages.Count || _pageTitle == null) return;
            var p = Pages[_page];
            _pageTitle.Text = T(p.Title, p.TitleEn);
            _pageSubtitle.Text = T(p.Subtitle, p.SubtitleEn);
            _pageSubtitle.Visibility = string.IsNullOrEmpty(_pageSubtitle.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        void UpdateMaxState()
        {
            bool max = WindowState == WindowState.Maximized;
            // The root gets a 7-unit margin only while maximized and none otherwise. The max
            // button glyph changes with the same state.
            if (_root != null) _root.Margin = max ? new Thickness(7) : new Thickness(0);
            if (_max != null) _max.Content = max ? "\uE923" : "\uE922";
        }

        /// <summary>Đổi nhãn trạng thái. warn = màu cảnh báo thay vì màu đạt.</summary>
        public void SetStatus(string vi, string en, bool warn = false)
        {
            // A null English text falls back to the Vietnamese one.
            _statusVi = vi ?? ""; _statusEn = en ?? _statusVi;
            if (_status != null) _status.Text = T(_statusVi, _statusEn);
            if (_statusDot != null)
                _statusDot.Fill = new SolidColorBrush(warn
                    ? Color.FromRgb(0xD1, 0x86, 0x16) : Color.FromRgb(0x2E, 0xA0, 0x43));
        }

        /// <summary>
        /// Cặp (vi, en) → văn bản theo ngôn ngữ hiện tại của ứng dụng, không suy từ culture.
        /// </summary>
        public string T(string vi, string en)
        {
            // English is returned only in English mode and only when it is non-empty. For example,
            // T("Sáng", null) in English mode gives "Sáng".
            return (!_vie && !string.IsNullOrEmpty(en)) ? en : (vi ?? "");
        }

        /// <summary>Thu text gốc (tiếng Việt) cho mọi phần tử đã đánh dấu Loc.En.</summary>
        public void CollectAll()
        {
            // Pages and the command bar are walked explicitly as well as the window tree. Elements
            // reached twice are skipped by Remember.
            Collect(this);
            foreach (var p in Pages) Collect(p);
            var cb = CommandBar as DependencyObject;
            if (cb != null) Collect(cb);
        }

        void Collect(DependencyObject root)
        {
            Remember(root);
            foreach (var o in LogicalTreeHelper.GetChildren(root))
            {
                var d = o as DependencyObject;
                if (d != null) Collect(d);
            }
        }

        /// <summary>
        /// Ghi text gốc của phần tử có Loc.En: Text của TextBlock, hoặc Header / Content dạng chuỗi.
        /// </summary>
        void Remember(DependencyObject d)
        {
            // Already-recorded elements are skipped, so calling CollectAll again while English is
            // showing never replaces the stored Vietnamese with English.
            if (Loc.GetEn(d) == null || _viText.ContainsKey(d)) return;
            var tb = d as TextBlock;
            if (tb != null) { _viText[d] = tb.Text; return; }
            // HeaderedContentControl derives from ContentControl, so it is tested first. A
            // non-string Header falls through to the Content check.
            var hdr = d as HeaderedContentControl;
            if (hdr != null) { var s = hdr.Header as string; if (s != null) { _viText[d] = s; return; } }
            var cc = d as ContentControl;
            if (cc != null) { var s = cc.Content as string; if (s != null) _viText[d] = s; }
        }

        void ApplyLanguage()
        {
            foreach (var kv in _viText)
            {
                // In English mode the Loc.En value is written. The branch order below matches
                // Remember, so each element gets back the same property it was read from.
                var t = _vie ? kv.Value : MIVELIA.Wpf.Shell.Loc.GetEn(kv.Key);
                var tb = kv.Key as TextBlock;
                if (tb != null) { tb.Text = t; continue; }
                var hdr = kv.Key as HeaderedContentControl;
                if (hdr != null && hdr.Header is string) { hdr.Header = t; continue; }
                var cc = kv.Key as ContentControl;
                if (cc != null) cc.Content = t;
            }
            Title = T(AppTitle, AppTitleEn);
            if (_appTitle != null) _appTitle.Text = Title;
            if (_badge != null) _badge.Text = Badge;
            if (_badgeLabel != null) _badgeLabel.Text = T(BadgeLabel, BadgeLabelEn);
            if (_langLabel != null) _langLabel.Text = _vie ? "Tiếng Việt" : "English";
            for (int i = 0; i < Pages.Count; i++)
            {
                var p = Pages[i];
                // The label is the second child of the StackPanel built in BuildRail. NavLabel
                // wins over Title, and the emptiness of the Vietnamese NavLabel alone decides
                // which English text is used.
                var sp = p.Nav != null ? p.Nav.Content as StackPanel : null;
                if (sp != null && sp.Children.Count > 1)
                {
                    var lb = sp.Children[1] as TextBlock;
                    if (lb != null) lb.Text = T(
                        string.IsNullOrEmpty(p.NavLabel) ? p.Title : p.NavLabel,
                        string.IsNullOrEmpty(p.NavLabel) ? p.TitleEn : p.NavLabelEn);
                }
            }
            ApplyThemeLabels();
            UpdateHeader();
            if (_status != null && _statusVi.Length > 0) _status.Text = T(_statusVi, _statusEn);
        }

        public void SetLanguage(bool vie)
        {
            // Choosing the current language does nothing: no save and no LanguageChanged event.
            if (vie == _vie) return;
            _vie = vie;
            SaveVietnamese(vie);
            ApplyLanguage();
            var h = LanguageChanged; if (h != null) h(this, EventArgs.Empty);
        }

        public void SetTheme(bool dark)
        {
            if (dark == _dark) return;
            _dark = dark;
            SaveDark(dark);
            // Only DynamicResource references see the replaced brushes. StaticResource uses keep
            // the brush they resolved first.
            ShellTheme.Apply(Resources, dark);
            ApplyThemeLabels();
            var h = ThemeChanged; if (h != null) h(this, EventArgs.Empty);
        }

        public event EventHandler ThemeChanged;

        void ApplyThemeLabels()
        {
            // The theme label text is translated here, so ApplyLanguage calls this method too.
            if (_themeLabel != null) _themeLabel.Text = _dark ? T("Tối", "Dark") : T("Sáng", "Light");
            if (_themeGlyph != null) _themeGlyph.Text = _dark ? "\uE708" : "\uE706";
        }

        public bool IsVietnamese { get { return _vie; } }
        public bool IsDark       { get { return _dark; } }
        /// <summary>
        /// The page index is -1 until a page has been shown.
        /// </summary>
        public int  PageIndex    { get { return _page; } }

        public event EventHandler LanguageChanged;
    }
}
