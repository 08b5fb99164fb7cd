/*
 * Runs a WPF command window that edits the persisted trace options and picks one command to run.
 * The constructor builds the tile style, loads the markup, finds every command tile in the logical
 * tree and fills the controls from the stored options. Clicking a tile validates and saves the
 * form, clears the trace cache, sets CommandToRun and closes, so the caller reads CommandToRun
 * after the window has closed. If validation fails, the window stays open with the bad box
 * focused. Status and summary text are always given in two languages through SetStatus and T.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIVELIA.TraceBoundary.Acad;

namespace TraceBoundary
{
    /// <summary>Command center: command tiles plus every persisted trace/output option.</summary>
    public partial class TbtpMainWPF : TbShellWindow
    {
        /// <summary>ZWCAD command dispatched after the window closes.</summary>
        public string CommandToRun { get; private set; }

        public TbtpMainWPF() : this(0) { }

        public TbtpMainWPF(int page)
        {
            // The tile style goes into Resources before InitializeComponent, so a CmdTile lookup
            // made while the markup loads can find it.
            AddStyles();
            InitializeComponent();
            foreach (ShellPage p in Pages)
            {
                Collect(p);
            }
            foreach (Button b in cmdButtons)
            {
                b.Click += Cmd_Click;
                b.MouseEnter += (s, e) => ShowLegend((Button)s);
            }
            // Options are loaded after the tiles are wired, and the summary is refreshed as part
            // of loading.
            LoadOptions(TbTraceOptions.Load());
            // An out-of-range page index is ignored and the window keeps its initial page; the
            // default is 0.
            Loaded += (s, e) => { if (page >= 0 && page < Pages.Count) ShowPage(page); SetReady(); };
            LanguageChanged += (s, e) => { UpdateSummary(); SetReady(); };
        }

        /// <summary>The large action tiles.</summary>
        private readonly List<Button> cmdButtons = new List<Button>();

        private void AddStyles()
        {
            Style baseStyle = (Style)FindResource("ShButton");
            Style tile = new Style(typeof(Button), baseStyle);
            tile.Setters.Add(new Setter(WidthProperty, 220.0));
            tile.Setters.Add(new Setter(MinHeightProperty, 180.0));
            tile.Setters.Add(new Setter(PaddingProperty, new Thickness(12)));
            tile.Setters.Add(new Setter(MarginProperty, new Thickness(0, 0, 12, 8)));
            tile.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Top));
            tile.Setters.Add(new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            Resources["CmdTile"] = tile;
        }

        // Command tiles are named cb_<CMD>cmd, so discover them generically instead of repeating names.
        private void Collect(DependencyObject root)
        {
            // Walks the logical tree depth-first and recurses into every child, including buttons,
            // so tiles nested at any depth inside a page are found.
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                Button b = child as Button;
                if (b != null && !string.IsNullOrEmpty(b.Name) &&
                    b.Name.StartsWith("cb_", StringComparison.OrdinalIgnoreCase) &&
                    b.Name.EndsWith("cmd", StringComparison.OrdinalIgnoreCase))
                {
                    cmdButtons.Add(b);
                }
                Collect(child);
            }
        }

        /// <summary>Button Name → ZWCAD command name: <c>cb_TBcmd</c> → <c>TB</c>.</summary>
        public static string CmdName(string name)
        {
            // Drops the 3-character "cb_" prefix and the 3-character "cmd" suffix: "cb_TBHOcmd"
            // (length 10) gives Substring(3, 4) = "TBHO". This assumes the name matched that
            // pattern, as Collect ensures.
            return name.Substring(3, name.Length - 6).ToUpperInvariant();
        }

        private void Cmd_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null)
            {
                return;
            }
            // Saving comes first, so an invalid numeric box cancels the command and leaves the
            // window open.
            if (!TrySave())
            {
                return;
            }
            CommandToRun = CmdName(b.Name);
            Close();
        }

        private void ShowLegend(Button b)
        {
            // Only these four command names produce a hover legend; any other tile leaves the
            // status line unchanged.
            switch (CmdName(b.Name))
            {
            case "TB":
                SetStatus("TB — tạo mọi vùng kín từ các nét được chọn.", "TB — create every closed region from the selected curves.", false);
                break;
            case "TP":
                SetStatus("TP (= TBP) — tạo đường bao tại điểm chọn, không cần zoom.", "TP (= TBP) — boundary at picked points, no zoom needed.", false);
                break;
            case "TO":
                SetStatus("TO (= TJ) — tạo đường bao ngoài cùng của từng cụm đối tượng chọn.", "TO (= TJ) — outermost boundary of each selected cluster.", false);
                break;
            case "TBHO":
                SetStatus("TBHO — đánh dấu đầu mút hở và gợi ý khe hở.", "TBHO — mark open ends and suggest a gap.", false);
                break;
            }
        }

        private void CardSummary_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowPage(1);
            e.Handled = true;
        }

        private void CardSummary_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A resource reference, not a fixed brush, so the border follows theme changes.
            // MouseLeave restores the normal stroke the same way.
            CardSummary.SetResourceReference(BorderBrushProperty, "Sh.Accent");
            SetStatus("Bấm để mở tab Cài đặt.", "Click to open the Settings tab.", false);
        }

        private void CardSummary_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CardSummary.SetResourceReference(BorderBrushProperty, "Sh.Stroke");
            SetReady();
        }

        /// <summary>Default status line.</summary>
        private void SetReady()
        {
            SetStatus("Bấm một lệnh: thiết lập được lưu, cửa sổ đóng và lệnh chạy.",
                      "Click a command: settings are saved, the window closes and the command runs.", false);
        }

        private static string F(double v)
        {
            // Invariant culture with up to six decimals, so 0.5 shows as "0.5" and 1e-7 shows as
            // "0"; Num reads these strings back.
            return v.ToString("0.######", CultureInfo.InvariantCulture);
        }

        private void LoadOptions(TbTraceOptions o)
        {
            // Combo index 1 means Editor and index 0 means the other engine; ReadOptions uses the
            // same mapping.
            CbEngine.SelectedIndex = o.Engine == TraceEngineKind.Editor ? 1 : 0;
            TsIslands.IsChecked = o.Islands;
            TsNested.IsChecked = o.Nested;
            NumGap.Text = F(o.Gap);
            TsAutoGap.IsChecked = o.AutoGap;
            TsBridge.IsChecked = o.BridgeEnds;
            NumMerge.Text = F(o.MergeTol);
            NumExtend.Text = F(o.Extend);
            TsSliver.IsChecked = o.SliverFilter;
            NumSliverW.Text = F(o.SliverWidth);
            NumSliverA.Text = F(o.SliverArea);
            TsHint.IsChecked = o.HintOpenEnds;
            CbMark.SelectedIndex = o.MarkKind == OpenEndMarkKind.Entity ? 1 : 0;
            TsHatch.IsChecked = o.OutHatch;
            CbPattern.Text = o.HatchPattern;
            TsLabel.IsChecked = o.OutLabel;
            NumLabelH.Text = F(o.LabelHeight);
            NumLabelDec.Text = o.LabelDecimals.ToString(CultureInfo.InvariantCulture);
            TsCache.IsChecked = o.Cache;
            TsParallel.IsChecked = o.Parallel;
            UpdateSummary(o);
        }

        /// <summary>Parse and validate one numeric box; focus it on failure.</summary>
        private bool Num(TextBox t, string vi, string en, out double v)
        {
            // A comma is turned into a dot, so "2,5" reads as 2.5. Negative values fail the v >= 0
            // check, NaN fails it too, and infinity is rejected explicitly.
            if (double.TryParse((t.Text ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) &&
                v >= 0 && !double.IsInfinity(v))
            {
                return true;
            }
            SetStatus("Giá trị không hợp lệ: " + vi, "Invalid value: " + en, true);
            t.Focus();
            t.SelectAll();
            return false;
        }

        private bool ReadOptions(out TbTraceOptions o)
        {
            // Starts from the stored options, so any option the form does not show keeps its saved
            // value.
            o = TbTraceOptions.Load();
            double v;
            // Boxes are checked in form order and the first invalid one stops the read; the partly
            // filled options are then discarded by TrySave.
            if (!Num(NumGap, "Khe hở tối đa", "Maximum gap", out v)) return false;
            o.Gap = v;
            if (!Num(NumMerge, "Gộp nét gần trùng", "Merge near-duplicates", out v)) return false;
            o.MergeTol = v;
            if (!Num(NumExtend, "Kéo dài nét treo", "Extend dangling ends", out v)) return false;
            o.Extend = v;
            if (!Num(NumSliverW, "Bề rộng tối thiểu", "Minimum width", out v)) return false;
            o.SliverWidth = v;
            if (!Num(NumSliverA, "Diện tích tối thiểu", "Minimum area", out v)) return false;
            o.SliverArea = v;
            if (!Num(NumLabelH, "Cao chữ", "Text height", out v)) return false;
            o.LabelHeight = v;
            if (!Num(NumLabelDec, "Số lẻ", "Decimals", out v)) return false;
            // Decimals are rounded and clamped to 0–6; for example 7.6 rounds to 8 and becomes 6.
            o.LabelDecimals = (int)Math.Max(0, Math.Min(6, Math.Round(v)));

            o.Engine = CbEngine.SelectedIndex == 1 ? TraceEngineKind.Editor : TraceEngineKind.Mivelia;
            o.Islands = TsIslands.IsChecked == true;
            o.Nested = TsNested.IsChecked == true;
            o.AutoGap = TsAutoGap.IsChecked == true;
            o.BridgeEnds = TsBridge.IsChecked == true;
            o.SliverFilter = TsSliver.IsChecked == true;
            o.HintOpenEnds = TsHint.IsChecked == true;
            o.MarkKind = CbMark.SelectedIndex == 1 ? OpenEndMarkKind.Entity : OpenEndMarkKind.Transient;
            o.OutHatch = TsHatch.IsChecked == true;
            // A blank pattern falls back to SOLID; any other pattern name is trimmed and
            // upper-cased.
            o.HatchPattern = string.IsNullOrWhiteSpace(CbPattern.Text) ? "SOLID" : CbPattern.Text.Trim().ToUpperInvariant();
            o.OutLabel = TsLabel.IsChecked == true;
            o.Cache = TsCache.IsChecked == true;
            o.Parallel = TsParallel.IsChecked == true;
            return true;
        }

        private bool TrySave()
        {
            TbTraceOptions o;
            if (!ReadOptions(out o))
            {
                return false;
            }
            o.Save();
            // Cleared only after a successful save, so a failed validation keeps the existing
            // cache.
            TracerCache.Clear();            // new options ⇒ old cached result is stale
            UpdateSummary(o);
            return true;
        }

        private void UpdateSummary(TbTraceOptions o = null)
        {
            // When no options are passed, as in the LanguageChanged handler, the stored options
            // are read and summarised, not the unsaved form values.
            o = o ?? TbTraceOptions.Load();
            List<string> parts = new List<string>
            {
                T("Bộ dò: ", "Tracer: ") + (o.Engine == TraceEngineKind.Mivelia ? "MIVELIA" : "Editor"),
                T("Khe hở: ", "Gap: ") + F(o.Gap) + (o.AutoGap ? T(" (tự động)", " (auto)") : "") +
                                      (o.BridgeEnds ? T(", nối tại đầu mút", ", bridge open ends") : T(", gộp mọi đỉnh", ", merge all vertices")),
                T("Đảo: ", "Islands: ") + (o.Islands ? T("có", "on") : T("không", "off"))
            };
            // Extend, sliver filter, hatch and labels appear only when active, which keeps the
            // summary line short.
            if (o.Extend > 0)
            {
                parts.Add(T("Kéo dài: ", "Extend: ") + F(o.Extend));
            }
            if (o.SliverFilter)
            {
                parts.Add(T("Lọc mảnh vụn", "Sliver filter"));
            }
            if (o.OutHatch)
            {
                parts.Add("Hatch " + o.HatchPattern);
            }
            if (o.OutLabel)
            {
                parts.Add(T("Nhãn diện tích", "Area labels"));
            }
            TxtSummary.Text = string.Join(" · ", parts);
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (TrySave())
            {
                SetStatus("Đã lưu thiết lập.", "Settings saved.", false);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Only the form is refilled; the defaults are stored when Save or a command tile is
            // clicked.
            LoadOptions(new TbTraceOptions());
            SetStatus("Đã điền giá trị mặc định – bấm Lưu để ghi.", "Defaults filled in – click Save to store.", false);
        }
    }
}
