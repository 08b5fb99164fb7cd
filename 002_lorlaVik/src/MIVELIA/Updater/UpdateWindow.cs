/*
 * Shows a modal dialog that lists available plugin updates from one check result, with a second
 * page for the check frequency and the auto-install setting. ShowDialog wraps or receives a
 * CheckResult, builds the window and opens it modally, owned by the CAD host. The constructor
 * creates both pages and the command bar once, and Rebuild then regenerates their contents from
 * `_result`. The command bar, the per-card buttons and the settings controls call MiveliaUpdater
 * directly. CheckAsync swaps in a fresh result from a background manual check and rebuilds. Every
 * label is built as a Vietnamese/English pair through T, so a language change simply rebuilds both
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using MIVELIA.Wpf.Shell;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Hộp thoại cập nhật plugin, dựng trên khung ShellWindow: trang "Cập nhật"
    /// và trang "Cài đặt".
    /// </summary>
    internal sealed class UpdateWindow : ShellWindow
    {
        /// <summary>
        /// Result currently on screen. CheckAsync replaces the whole object, and Rebuild, the card
        /// builders and the Skip/Later handlers read it, so they always act on the latest check.
        /// </summary>
        private MiveliaUpdater.CheckResult _result;
        /// <summary>
        /// Both pages are created once and added to Pages; Rebuild replaces only their Content.
        /// </summary>
        private readonly ShellPage _updatesPage;
        private readonly ShellPage _settingsPage;
        /// <summary>
        /// Skip and Later are shown only while there is at least one update; Skip is also disabled
        /// when every update is mandatory.
        /// </summary>
        private readonly Button _skip;
        private readonly Button _later;
        private readonly Button _check;
        /// <summary>
        /// Re-entrancy flag for CheckAsync, so clicking while a check is still running returns at
        /// once instead of starting a second check.
        /// </summary>
        private bool _checking;

        /// <summary>
        /// Amber marks mandatory-update text and green marks the queued label; both are frozen so
        /// one static instance can be shared by every window.
        /// </summary>
        private static readonly Brush Warn = Frozen(0xD1, 0x86, 0x16);
        private static readonly Brush Ok = Frozen(0x2E, 0xA0, 0x43);

        /// <summary>Tạo + show cửa sổ từ một danh sách bản cập nhật — tiện cho cách gọi hiện có.</summary>
        public static void ShowDialog(List<AvailableUpdate> updates)
        {
            // For example, 3 updates give "3 plugins have a new version.", and a count of exactly
            // 1 switches to the singular English sentence.
            ShowDialog(new MiveliaUpdater.CheckResult
            {
                Updates = updates,
                MessageVi = "Có " + updates.Count + " plugin có phiên bản mới.",
                MessageEn = updates.Count == 1
                    ? "1 plugin has a new version."
                    : updates.Count + " plugins have a new version.",
            });
        }

        /// <summary>
        /// VinaCAD: ShowDialog với owner là cửa sổ chính của tiến trình.
        /// CAD khác: mở qua ShowModalWindow của CAD.
        /// </summary>
        public static void ShowDialog(MiveliaUpdater.CheckResult result)
        {
            var window = new UpdateWindow(result);
            // Outside VinaCAD, the ZwCAD host opens the window modally against its own main
            // window.
            if (!MiveliaUpdater.IsVinaCAD)
            {
                ShowAcad(window);
                return;
            }
            // If setting the owner fails, the exception is swallowed and the dialog still opens
            // modally, only without an owner.
            try
            {
                // Parenting to the process main window keeps the dialog above the CAD window while
                // it is modal.
                new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;
            }
            catch { }
            window.ShowDialog();
        }

        /// <summary>
        /// NoInlining keeps the ZwCAD types inside this method, so the JIT only resolves them when
        /// this path actually runs, not on the VinaCAD path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowAcad(Window w) =>
            ZwSoft.ZwCAD.ApplicationServices.Core.Application.ShowModalWindow(
                ZwSoft.ZwCAD.ApplicationServices.Core.Application.MainWindow.Handle, w, false);

        /// <summary>
        /// Sets up the shell chrome, both pages and the command bar, then builds page content. The
        /// result passed in can be null.
        /// </summary>
        internal UpdateWindow(MiveliaUpdater.CheckResult result)
        {
            // A null result becomes an empty one, so later members can dereference `_result`
            // without null checks.
            _result = result ?? new MiveliaUpdater.CheckResult();
            AppTitle = "MIVELIA Updater — Cập nhật plugin";
            AppTitleEn = "MIVELIA Updater — Plugin updates";
            Badge = "UPD";
            BadgeLabel = "MIVELIA Updater";
            Width = 860d;
            Height = 620d;
            ShowInTaskbar = false;
            // When the embedded logo cannot be read, the window keeps its default icon.
            var logo = Logo();
            if (logo != null) Icon = logo;

            _updatesPage = new ShellPage
            {
                Title = "Cập nhật",
                TitleEn = "Updates",
                Glyph = "\uE895",
                Subtitle = "Phiên bản mới của các plugin MIVELIA đang nạp trong phiên CAD này.",
                SubtitleEn = "New versions of the MIVELIA plugins loaded in this CAD session.",
            };
            _settingsPage = new ShellPage
            {
                Title = "Cài đặt",
                TitleEn = "Settings",
                Glyph = "\uE713",
                Subtitle = "Tần suất tự kiểm tra cập nhật và cách cài bản mới.",
                SubtitleEn = "How often to check for updates and how to install them.",
            };
            // Order matters: the updates page is index 0, which CheckAsync returns to with
            // ShowPage(0).
            Pages.Add(_updatesPage);
            Pages.Add(_settingsPage);

            // Skip records only non-mandatory updates as skipped, so mandatory ones keep being
            // offered.
            _skip = CmdButton("Bỏ qua bản này", "Skip these versions", false);
            _skip.ToolTip = "Không nhắc lại và không cài các phiên bản này (bản bắt buộc vẫn được nhắc)";
            _skip.Click += (s, e) =>
            {
                // ToList materialises the filtered updates so List.ForEach can pass each one to
                // SkipVersion.
                _result.Updates.Where(u => !u.Mandatory).ToList()
                    .ForEach(MiveliaUpdater.SkipVersion);
                Close();
            };
            // Remind-later covers every update, mandatory ones included, with a one-day delay.
            _later = CmdButton("Nhắc sau 1 ngày", "Remind me tomorrow", false);
            _later.Click += (s, e) =>
            {
                _result.Updates.ForEach(u => MiveliaUpdater.RemindLater(u, TimeSpan.FromDays(1)));
                Close();
            };
            _check = CmdButton("Kiểm tra ngay", "Check now", true);
            // The guard inside CheckAsync stops repeated clicks from overlapping; exceptions from
            // the check are caught there too.
            _check.Click += async (s, e) => await CheckAsync();
            var close = CmdButton("Đóng", "Close", false);
            // IsCancel lets the Esc key trigger this button and close the window.
            close.IsCancel = true;
            close.Click += (s, e) => Close();
            CommandBar = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { _skip, _later, _check, close },
            };

            // Page text is fixed when it is built, so a language change has to rebuild both pages
            // to re-run every T call.
            Rebuild();
            LanguageChanged += (s, e) => Rebuild();
            // The status line shows the result message once the window has loaded, and CheckAsync
            // shows it again after each manual check.
            Loaded += (s, e) => ShowResultStatus();
        }

        /// <summary>
        /// Logo đọc từ manifest resource của assembly. Null nếu không lấy được.
        /// </summary>
        internal static BitmapImage Logo()
        {
            try
            {
                // The resource name must match the embedded resource path exactly; a missing
                // resource gives a null stream, and the method returns null.
                const string name = "MIVELIA.Updater.Logo.png";
                using (var stream = typeof(UpdateWindow).Assembly.GetManifestResourceStream(name))
                {
                    if (stream == null) return null;
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad decodes the pixels during EndInit, so the stream can be disposed by
                    // the using block. Freeze then makes the bitmap immutable and shareable. Each
                    // call creates a new bitmap.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = stream;
                    bmp.EndInit();
                    bmp.Freeze();
                    return bmp;
                }
            }
            catch
            {
                // Any failure while decoding is turned into null, which callers treat as having no
                // logo.
                return null;
            }
        }

        /// <summary>
        /// Replaces the badge text in the shell template with a 44×44 logo. If the template has no
        /// PART_Badge TextBlock, its parent is not a Border, or no logo can be read, the text badge
        /// stays.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Ô badge: thay chữ bằng logo, nền trong suốt.
            var badge = GetTemplateChild("PART_Badge") as TextBlock;
            var host = badge?.Parent as Border;
            var logo = Logo();
            if (host == null || logo == null) return;
            var image = new Image
            {
                Source = logo,
                Width = 44d,
                Height = 44d,
                Stretch = Stretch.Uniform,
            };
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
            host.Background = Brushes.Transparent;
            host.Child = image;
        }

        /// <summary>Dựng lại cả hai trang từ trạng thái hiện tại (khi đổi ngôn ngữ hoặc kết quả kiểm tra).</summary>
        private void Rebuild()
        {
            // Assigning new Content discards the previous controls and their handlers. For
            // example, two updates that are both mandatory leave Skip visible but disabled.
            _updatesPage.Content = BuildUpdates();
            _settingsPage.Content = BuildSettings();
            _skip.IsEnabled = _result.Updates.Any(u => !u.Mandatory);
            _skip.Visibility = _later.Visibility = _result.Updates.Count > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// An empty Vietnamese message replaces both languages with "Ready", even when an English
        /// message exists. The third SetStatus argument is true when the check failed or any update
        /// is mandatory.
        /// </summary>
        private void ShowResultStatus()
        {
            string vi = _result.MessageVi;
            string en = _result.MessageEn;
            if (string.IsNullOrEmpty(vi))
            {
                vi = "Sẵn sàng.";
                en = "Ready.";
            }
            SetStatus(vi, en,
                _result.Failed || _result.Updates.Any(u => u.Mandatory));
        }

        /// <summary>
        /// Runs the manual check on the thread pool so the UI stays responsive. The await resumes
        /// on the UI thread, so `_result` and the controls are only touched there.
        /// </summary>
        private async Task CheckAsync()
        {
            if (_checking) return;
            _checking = true;
            _check.IsEnabled = false;
            SetStatus("Đang kiểm tra cập nhật…", "Checking for updates…");
            try
            {
                // RunManualCheck runs off the UI thread, so it must not touch WPF objects.
                var result = await Task.Run(() => MiveliaUpdater.RunManualCheck());
                _result = result;
            }
            catch (Exception ex)
            {
                // A thrown exception becomes a failed result whose message carries the exception
                // text in both languages.
                _result = new MiveliaUpdater.CheckResult
                {
                    Failed = true,
                    MessageVi = "Không kiểm tra được cập nhật: " + ex.Message,
                    MessageEn = "Could not check for updates: " + ex.Message,
                };
            }
            finally
            {
                // The finally block clears the flag and re-enables the button on both success and
                // failure.
                _checking = false;
                _check.IsEnabled = true;
            }
            Rebuild();
            // Switches back to the updates page so the new result is visible, even if the check
            // was started from the Settings page.
            ShowPage(0);
            ShowResultStatus();
        }

        // ------------------------------------------------------- Cập nhật

        private UIElement BuildUpdates()
        {
            // Builds one of two layouts. With no updates, a single success or failure card shows
            // the message, the loaded plugins and the last check time. Otherwise a note is
            // followed by one card per update.
            var page = new StackPanel();
            if (_result.Updates.Count == 0)
            {
                var card = Card(_result.Failed ? "\uE783" : "\uE930",
                    _result.Failed ? T("Không kiểm tra được", "Check failed")
                                   : T("Đang dùng phiên bản mới nhất", "You're up to date"));
                // The cast relies on Card always putting a StackPanel inside its Border.
                var body = (StackPanel)card.Child;
                if (!string.IsNullOrEmpty(_result.MessageVi))
                    body.Children.Add(Body(T(_result.MessageVi, _result.MessageEn)));

                // Each loaded plugin gets a boxed row, and only the final row is marked last so it
                // uses the bottom-rounded style.
                var registered = MiveliaUpdater.GetRegistered();
                if (registered.Count > 0)
                {
                    body.Children.Add(new TextBlock
                    {
                        Text = T("Plugin đang nạp", "Loaded plugins"),
                        Style = Res("FieldLabel"),
                        Margin = new Thickness(0, 14, 0, 0),
                    });
                    // For example, with 3 plugins, rows 0 and 1 use RowBox and row 2 uses
                    // RowBoxLast.
                    for (int i = 0; i < registered.Count; i++)
                    {
                        var r = registered[i];
                        body.Children.Add(Row(r.DisplayName, r.AppCode + "  ·  " + r.Version,
                            i == registered.Count - 1));
                    }
                }

                body.Children.Add(Caption(LastCheckText()));
                page.Children.Add(card);
                return page;
            }

            // Joins the result message and the last-check text into one paragraph above the cards.
            var note = Body(T(_result.MessageVi, _result.MessageEn) + "  " + LastCheckText());
            note.Margin = new Thickness(0, 0, 0, 12);
            page.Children.Add(note);
            foreach (var u in _result.Updates)
                page.Children.Add(BuildCard(u));
            return page;
        }

        /// <summary>Thẻ một bản cập nhật: tên + badge phiên bản, mô tả, hàng nút.</summary>
        private Border BuildCard(AvailableUpdate u)
        {
            // Children[0] is the DockPanel header from Card. The version badge is inserted before
            // the title and docked right, so the title stays the last child and LastChildFill
            // gives it the remaining width, trimmed with an ellipsis.
            var card = Card("\uE896", u.DisplayName);
            var body = (StackPanel)card.Child;
            var header = (DockPanel)body.Children[0];
            var badge = new Border
            {
                Style = Res("Badge"),
                Margin = new Thickness(8, 0, 0, 0),
                Child = new TextBlock
                {
                    Style = Res("BadgeText"),
                    Text = u.CurrentVersion + "  →  " + u.Latest.Version,
                },
            };
            DockPanel.SetDock(badge, Dock.Right);
            header.Children.Insert(0, badge);

            if (u.Mandatory)
                body.Children.Add(new TextBlock
                {
                    Text = T("Bản cập nhật bắt buộc (phiên bản đang dùng không còn được hỗ trợ)",
                        "Required update (your version is no longer supported)"),
                    Foreground = Warn,
                    FontWeight = FontWeights.SemiBold,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 6, 0, 0),
                });

            // Builds the metadata caption. For example, Size 1572864 divided by 1048576 (2^20)
            // gives "1.5 MB". The separator is added only when a date came first, and the
            // invariant culture always prints a dot as the decimal mark.
            var meta = string.IsNullOrEmpty(u.Latest.PublishedAt)
                ? ""
                : T("Phát hành: ", "Released: ") + u.Latest.PublishedAt;
            if (u.Latest.Size > 0)
                meta += (meta.Length > 0 ? "  ·  " : "")
                        + (u.Latest.Size / 1048576.0).ToString("0.0",
                            CultureInfo.InvariantCulture) + " MB";
            // The caption is omitted when there is neither a date nor a positive size.
            if (meta.Length > 0) body.Children.Add(Caption(meta));

            // Whitespace-only notes are skipped; other notes are trimmed before display.
            if (!string.IsNullOrWhiteSpace(u.Latest.Notes))
            {
                var notes = Body(u.Latest.Notes.Trim());
                notes.Margin = new Thickness(0, 8, 0, 0);
                body.Children.Add(notes);
            }

            // The panel is added to the card before it is filled, so FillActions can later refill
            // it in place.
            var actions = new WrapPanel { Margin = new Thickness(0, 12, 0, 0) };
            body.Children.Add(actions);
            FillActions(actions, u);

            return card;
        }

        /// <summary>
        /// Hàng nút của thẻ: "Cài khi đóng CAD" (khi đó đổi thành nhãn "Sẽ cài khi đóng
        /// CAD" + "Không cài"), và "Tải bộ cài" (dùng được khi có đường dẫn tải).
        /// </summary>
        private void FillActions(WrapPanel actions, AvailableUpdate u)
        {
            // Clearing first makes this method safe to call again. The queue and cancel handlers
            // call it on the same panel to swap states without rebuilding the whole page.
            actions.Children.Clear();
            if (u.CanAutoInstall)
            {
                // A queued update shows a confirmation label. Only non-mandatory updates also get
                // a "Don't install" button, so a queued mandatory update cannot be removed from
                // the queue here.
                if (MiveliaUpdater.IsQueued(u))
                {
                    actions.Children.Add(new TextBlock
                    {
                        Text = "✔ " + T("Sẽ cài khi đóng CAD", "Will install when CAD closes"),
                        Foreground = Ok,
                        FontWeight = FontWeights.SemiBold,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 12, 4),
                    });
                    if (!u.Mandatory)
                    {
                        var cancel = MakeButton(T("Không cài", "Don't install"), false);
                        cancel.Click += (s, e) =>
                        {
                            MiveliaUpdater.CancelInstall(u);
                            FillActions(actions, u);
                        };
                        actions.Children.Add(cancel);
                    }
                }
                else
                {
                    var queue = MakeButton(T("Cài khi đóng CAD", "Install when CAD closes"), true);
                    queue.ToolTip = T("Tải sẵn bản mới, tự cài sau khi thoát CAD",
                        "Download now, install after CAD exits");
                    queue.Click += (s, e) =>
                    {
                        MiveliaUpdater.QueueInstall(u);
                        FillActions(actions, u);
                    };
                    actions.Children.Add(queue);
                }
            }

            // Download is the primary button only when auto-install is unavailable, and it is
            // disabled when there is no OpenUrl.
            var download = MakeButton(T("Tải bộ cài", "Download installer"), !u.CanAutoInstall);
            download.ToolTip = T("Mở trang tải bộ cài để tự cài thủ công",
                "Open the installer download page");
            download.IsEnabled = !string.IsNullOrEmpty(u.OpenUrl);
            download.Click += (s, e) =>
            {
                // Errors from opening the download are shown in a message box owned by this window
                // instead of escaping the click handler.
                try { MiveliaUpdater.OpenDownload(u); }
                catch (Exception ex) { MessageBox.Show(this, ex.Message, Title); }
            };
            actions.Children.Add(download);
        }

        // ------------------------------------------------------- Cài đặt

        private UIElement BuildSettings()
        {
            // Builds two cards: one with the check-frequency radio buttons and the last and next
            // check captions, and one with the auto-install checkbox.
            var page = new StackPanel();

            var checkCard = Card("\uE787", T("Kiểm tra cập nhật", "Check for updates"));
            var checkBody = (StackPanel)checkCard.Child;
            checkBody.Children.Add(Body(T(
                "Chọn tần suất tự kiểm tra phiên bản mới khi CAD đang chạy. Nút \"Kiểm tra ngay\" luôn dùng được.",
                "Choose how often to check for new versions while CAD is running. \"Check now\" is always available.")));
            // The saved frequency is read once when the page is built; the option equal to it
            // starts checked.
            var current = MiveliaUpdater.CheckFrequency;
            var freqPanel = new StackPanel { Margin = new Thickness(0, 10, 0, 4) };
            // The next-check caption is created before the loop so every radio handler can update
            // its text.
            var next = Caption("");
            foreach (var f in Frequencies)
            {
                var option = new RadioButton
                {
                    // Nhãn dịch sẵn theo ngôn ngữ hiện tại.
                    Content = UpdateSchedule.Label(f, IsVietnamese),
                    GroupName = "MiveliaUpdaterFrequency",
                    IsChecked = f == current,
                    Style = Res("ShRadio"),
                    Tag = f,
                };
                // IsChecked is set in the initializer before this handler is attached, so building
                // the page neither saves nor changes the status.
                option.Checked += (s, e) =>
                {
                    // The enum value is read back from the sender's Tag rather than from the loop
                    // variable.
                    var freq = (UpdateCheckFrequency)((FrameworkElement)s).Tag;
                    MiveliaUpdater.CheckFrequency = freq;
                    next.Text = NextCheckText();
                    // The saved label is passed in both languages; the second Label argument
                    // selects Vietnamese, as in the radio content above.
                    SetStatus("Đã lưu: " + UpdateSchedule.Label(freq, true) + ".",
                        "Saved: " + UpdateSchedule.Label(freq, false) + ".");
                };
                freqPanel.Children.Add(option);
            }
            checkBody.Children.Add(freqPanel);
            checkBody.Children.Add(Caption(LastCheckText()));
            next.Text = NextCheckText();
            checkBody.Children.Add(next);
            page.Children.Add(checkCard);

            var installCard = Card("\uE896", T("Cài bản mới", "Installing updates"));
            var installBody = (StackPanel)installCard.Child;
            // As with the radios, IsChecked is set before the handlers are attached, so opening
            // the page does not write the setting.
            var auto = new CheckBox
            {
                Style = Res("SettingRow"),
                IsChecked = MiveliaUpdater.AutoInstall,
            };
            auto.Content = RowContent(T("Tự tải và cài khi đóng CAD", "Download and install when CAD closes"),
                T("Tắt thì chỉ thông báo, bạn tự chọn \"Cài khi đóng CAD\" cho từng plugin. Tần suất \"Không bao giờ\" thì không bao giờ tự cài.",
                  "When off, you are only notified and choose \"Install when CAD closes\" per plugin. \"Never\" never installs automatically."));
            auto.Checked += (s, e) =>
            {
                MiveliaUpdater.AutoInstall = true;
                SetStatus("Đã bật tự cài khi đóng CAD.", "Auto-install enabled.");
            };
            auto.Unchecked += (s, e) =>
            {
                MiveliaUpdater.AutoInstall = false;
                SetStatus("Đã tắt tự cài khi đóng CAD.", "Auto-install disabled.");
            };
            // Wrapped in RowBoxLast because it is the only row in the card.
            installBody.Children.Add(new Border { Style = Res("RowBoxLast"), Child = auto });
            page.Children.Add(installCard);

            return page;
        }

        /// <summary>
        /// Converts the UTC time of the last check to local time. For example, 14:30 UTC shows as
        /// "21:30" on a UTC+7 machine; with no check yet it returns "Never checked".
        /// </summary>
        private string LastCheckText()
        {
            var last = MiveliaUpdater.LastCheckUtc;
            return last.HasValue
                ? T("Kiểm tra gần nhất: ", "Last checked: ")
                  + last.Value.ToLocalTime().ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)
                  + "."
                : T("Chưa kiểm tra lần nào.", "Never checked.");
        }

        /// <summary>
        /// Always, OnDemand and Never have fixed texts. The other frequencies derive the next check
        /// from the last one, fall back to a startup message when there was no check, and say
        /// "within an hour" when the due time has already passed.
        /// </summary>
        private string NextCheckText()
        {
            var freq = MiveliaUpdater.CheckFrequency;
            if (freq == UpdateCheckFrequency.Always)
                return T("Kiểm tra mỗi lần khởi động CAD (và sau mỗi 24 giờ nếu CAD mở lâu).",
                         "Checks at every CAD startup (and every 24 hours while CAD stays open).");
            if (freq == UpdateCheckFrequency.OnDemand)
                return T("Chỉ kiểm tra khi bạn bấm \"Kiểm tra ngay\" hoặc gõ lệnh …UPDATE.",
                         "Only checks when you click \"Check now\" or run the …UPDATE command.");
            if (freq == UpdateCheckFrequency.Never)
                return T("Không tự kiểm tra, không tự tải hay cài bản mới.",
                         "Never checks, downloads or installs automatically.");
            var last = MiveliaUpdater.LastCheckUtc;
            if (!last.HasValue)
                return T("Lần kiểm tra tới: khoảng 1 phút sau khi khởi động CAD.",
                         "Next check: about a minute after CAD starts.");
            var due = UpdateSchedule.NextDue(freq, last.Value);
            // The due time is compared with UtcNow and later converted with ToLocalTime, so
            // NextDue is treated as returning UTC.
            if (due <= DateTime.UtcNow)
                return T("Lần kiểm tra tới: trong vòng 1 giờ khi CAD đang mở.",
                         "Next check: within an hour while CAD is open.");
            return T("Lần kiểm tra tới: từ ", "Next check: from ")
                   + due.ToLocalTime().ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) + ".";
        }

        /// <summary>Style lấy từ resource của ShellWindow.</summary>
        private Style Res(string key) => (Style)FindResource(key);

        /// <summary>
        /// Returns a Border whose child is a StackPanel whose first child is the DockPanel header.
        /// BuildUpdates, BuildCard and BuildSettings cast against this shape.
        /// </summary>
        private Border Card(string glyph, string title)
        {
            var header = new DockPanel { LastChildFill = true };
            header.Children.Add(new TextBlock { Style = Res("CardIcon"), Text = glyph });
            header.Children.Add(new TextBlock
            {
                Style = Res("CardTitle"),
                Text = title,
                TextTrimming = TextTrimming.CharacterEllipsis,
            });
            var panel = new StackPanel();
            panel.Children.Add(header);
            return new Border { Style = Res("Card"), Child = panel };
        }

        /// <summary>
        /// Paragraph text with a small top gap; callers override the Margin where they need more
        /// space.
        /// </summary>
        private TextBlock Body(string text) => new TextBlock
        {
            Style = Res("BodyText"),
            Text = text,
            Margin = new Thickness(0, 6, 0, 0),
        };

        /// <summary>
        /// Wraps and disables trimming explicitly, so long captions are shown in full whatever the
        /// Caption style sets.
        /// </summary>
        private TextBlock Caption(string text) => new TextBlock
        {
            Style = Res("Caption"),
            Text = text,
            TextWrapping = TextWrapping.Wrap,
            TextTrimming = TextTrimming.None,
            Margin = new Thickness(0, 6, 0, 0),
        };

        /// <summary>Hàng dạng hộp: tiêu đề đậm + mô tả phụ; hộp cuối bo góc đáy.</summary>
        private UIElement Row(string title, string desc, bool last)
        {
            // The last flag selects RowBoxLast instead of RowBox for the final row in a list.
            var text = new StackPanel();
            text.Children.Add(new TextBlock { Style = Res("RowTitle"), Text = title });
            text.Children.Add(new TextBlock { Style = Res("RowDesc"), Text = desc });
            return new Border { Style = Res(last ? "RowBoxLast" : "RowBox"), Child = text };
        }

        /// <summary>Nội dung một hàng trong CheckBox kiểu hàng-hộp (xem style SettingRow).</summary>
        private UIElement RowContent(string title, string desc) => new StackPanel
        {
            Margin = new Thickness(0, 0, 16, 0),
            Children =
            {
                new TextBlock { Style = Res("RowTitle"), Text = title },
                new TextBlock { Style = Res("RowDesc"), Text = desc },
            },
        };

        /// <summary>Nút trong hàng nút của thẻ — primary hoặc thường.</summary>
        private Button MakeButton(string text, bool primary) => new Button
        {
            Content = text,
            Style = Res(primary ? "ShPrimaryButton" : "ShButton"),
            Margin = new Thickness(0, 0, 8, 4),
        };

        /// <summary>
        /// Nút của thanh lệnh: nhãn tiếng Việt, bản tiếng Anh qua Loc.SetEn;
        /// nút primary là nút mặc định.
        /// </summary>
        private Button CmdButton(string vi, string en, bool primary)
        {
            // Content starts in Vietnamese and the English label is handed to Loc.SetEn. A primary
            // button is also IsDefault, so Enter triggers "Check now".
            var b = new Button { Content = vi };
            b.Style = Res(primary ? "ShPrimaryButton" : "ShButton");
            b.IsDefault = primary;
            Loc.SetEn(b, en);
            return b;
        }

        // Brush đóng băng, dùng chung.
        private static Brush Frozen(byte r, byte g, byte b)
        {
            // Freezing makes the brush immutable, so a single static instance can be shared
            // safely.
            var brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Order of the radio buttons on the Settings page, from most frequent checking to none.
        /// </summary>
        private static readonly UpdateCheckFrequency[] Frequencies =
        {
            UpdateCheckFrequency.Always,
            UpdateCheckFrequency.Daily,
            UpdateCheckFrequency.Weekly,
            UpdateCheckFrequency.Monthly,
            UpdateCheckFrequency.Yearly,
            UpdateCheckFrequency.OnDemand,
            UpdateCheckFrequency.Never,
        };
    }
}
