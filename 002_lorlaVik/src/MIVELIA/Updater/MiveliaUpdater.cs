/*
 * Checks a manifest for newer versions of the plugins registered in this CAD process, tells the
 * user, and queues installs for an external updater executable that runs only after CAD exits.
 * Start registers the calling plugin in a table kept in AppDomain data, then starts an hourly
 * timer and hooks the idle and quit events once. The timer path (OnTimer, TryClaimCheck,
 * FindUpdates) and the manual path (CheckNow, RunManualCheck) both compare manifest versions with
 * registered ones and pass updates to QueueInstalls. QueueInstalls writes pending records and
 * starts the tool with --prepare; OnQuitWillStart later launches it with --install. Settings and
 * per-app skip or remind choices live under a current-user registry key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using AcApp = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Cập nhật plugin MIVELIA — phía CAD. Mỗi plugin gọi <see cref="Start"/> trong IExtensionApplication.Initialize.
    ///
    /// Luồng: kiểm tra manifest (60 giây sau khi khởi động, rồi mỗi giờ theo lịch đã chọn) → nếu có bản mới thì
    /// nhắc người dùng, không cài trong lúc CAD đang mở. Việc cài do MIVELIAUpdater.exe đảm nhận:
    /// tiến trình này chờ CAD thoát rồi mới ghi đè bundle.
    /// </summary>
    public static class MiveliaUpdater
    {
        /// <summary>
        /// Default manifest location; EffectiveManifestUrl returns a registry override instead when
        /// one is set.
        /// </summary>
        public const string ManifestUrl = "https://updates.example/downloads/bundles/manifest.json";

        /// <summary>
        /// Per-app choices go in subkeys named by the upper-cased app code, for example RegRoot\ABC
        /// with SkipVersion and RemindAfterUtc.
        /// </summary>
        public const string RegRoot = @"Software\MIVELIA\Updater";   // trong CurrentUser

        /// <summary>
        /// An interned literal is one object for all code in the process that interns the same
        /// text, unlike a new object(), which would be private to one loaded copy of this class.
        /// </summary>
        private static readonly object SharedLock = string.Intern("MIVELIA.Updater.SharedLock");
        /// <summary>
        /// AppDomain data slots hold the state all plugins share: the registered-apps table, the
        /// last check time in ticks, and a flag set once the installer has been launched.
        /// </summary>
        private const string SharedAppsKey = "MIVELIA.Updater.Apps";
        private const string SharedLastCheckKey = "MIVELIA.Updater.LastCheckTicks";
        private const string SharedInstallerLaunchedKey = "MIVELIA.Updater.InstallerLaunched";
        /// <summary>
        /// Created by the first Start call only; later plugins reuse it.
        /// </summary>
        private static System.Threading.Timer _timer;

        /// <summary>
        /// The first tick comes 60 s after Start and then every hour, but TryClaimCheck decides
        /// whether a tick actually checks.
        /// </summary>
        private static readonly TimeSpan FirstCheckDelay = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan TimerPeriod = TimeSpan.FromHours(1);
        /// <summary>
        /// Overwritten on every Start, so the last plugin to start decides which dispatcher runs
        /// Notify.
        /// </summary>
        private static System.Windows.Threading.Dispatcher _ui;
        private static UpdateNotifier _notifier;
        private static bool _quitHooked;
        /// <summary>
        /// Last non-null updater tool description seen in a manifest; QueueInstalls passes it to
        /// EnsureTool.
        /// </summary>
        private static UpdaterTool _lastTool;

        /// <summary>Chính sách kiểm tra cập nhật; mặc định là Luôn luôn (mỗi lần khởi động).</summary>
        public static UpdateCheckFrequency CheckFrequency
        {
            get
            {
                // A stored CheckFrequency wins; when it is missing or not a known name, the legacy
                // AutoCheck DWORD (default 1) picks Always or OnDemand.
                return UpdateSchedule.Parse(RegGetString(RegRoot, "CheckFrequency"), RegGet(RegRoot, "AutoCheck", 1) != 0);
            }
            set
            {
                RegSetString(RegRoot, "CheckFrequency", value.ToString());
                // AutoCheck is kept in step, 1 for the automatic frequencies and 0 for OnDemand
                // and Never, so readers of the legacy value agree.
                RegSet(RegRoot, "AutoCheck", UpdateSchedule.IsAutomatic(value) ? 1 : 0);
            }
        }

        /// <summary>Giữ tương thích với mã plugin cũ: bật, nghĩa là không phải OnDemand/Never.</summary>
        public static bool AutoCheck
        {
            get { return UpdateSchedule.IsAutomatic(CheckFrequency); }
            // Setting true always yields Always, so an earlier Daily or Weekly choice is replaced.
            set { CheckFrequency = value ? UpdateCheckFrequency.Always : UpdateCheckFrequency.OnDemand; }
        }

        public static DateTime? LastCheckUtc
        {
            get
            {
                DateTime value;
                // MarkChecked stores round-trip "o" text; missing or unparsable text gives null,
                // which IsDue treats as never checked.
                return DateTime.TryParse(RegGetString(RegRoot, "LastCheckUtc"), CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind, out value) ? (DateTime?)value.ToUniversalTime() : null;
            }
        }

        public static bool AutoInstall
        {
            // Defaults to on when the value is absent.
            get { return RegGet(RegRoot, "AutoInstall", 1) != 0; }
            set { RegSet(RegRoot, "AutoInstall", value ? 1 : 0); }
        }

        // ------------------------------------------------------------------
        // Vòng đời
        // ------------------------------------------------------------------

        /// <summary>Gọi một lần trong Initialize của mỗi plugin.</summary>
        public static void Start(string appCode, string displayName, Assembly pluginAssembly)
        {
            try
            {
                // Upper-casing matches the registry subkey names and the <CODE>UPDATE command; the
                // shared table itself ignores case.
                appCode = appCode.ToUpperInvariant();
                string bundleDir;
                string bundleName;
                string installed = ReadBundleInfo(pluginAssembly, out bundleDir, out bundleName);
                // Display name falls back to the bundle's Name attribute, then to the app code.
                Register(appCode, displayName ?? bundleName ?? appCode, installed, bundleDir);

                _ui = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                if (_timer == null)
                {
                    _timer = new System.Threading.Timer(_ => OnTimer(), null, FirstCheckDelay, TimerPeriod);
                }

                // Hooks are attached once per loaded copy of this class, however many plugins call
                // Start.
                if (!_quitHooked)
                {
                    if (IsVinaCAD)
                    {
                        // On VinaCAD the first-idle report is queued once at ApplicationIdle
                        // priority instead of through the Idle event, and quit is caught via
                        // BeginQuit.
                        _ui.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() => OnFirstIdle(null, EventArgs.Empty)));
                        HookQuitVinaCAD();
                    }
                    else
                        HookAcad();
                    _quitHooked = true;
                }
            }
            catch (Exception) { }
        }

        public static void RunCheckCommand(string appCode)
        {
            var doc = AcApp.DocumentManager.MdiActiveDocument;
            // Sends the plugin's own <CODE>UPDATE command; the trailing space submits it, and the
            // "_." prefix is added only on non-VinaCAD hosts.
            doc?.SendStringToExecute((IsVinaCAD ? "" : "_.") + appCode.ToUpperInvariant() + "UPDATE ", true, false, true);
        }

        public static void CheckNow()
        {
            var doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc?.Editor;
            ed?.WriteMessage("\nĐang kiểm tra cập nhật: " + EffectiveManifestUrl + " ...");
            // Runs the download synchronously on the calling thread, then shows the dialog even
            // when nothing was found or the check failed.
            CheckResult r = RunManualCheck();
            if (r.Updates.Count > 0) WriteSummary(r.Updates);
            else ed?.WriteMessage("\n" + r.MessageVi + "\n");
            UpdateWindow.ShowDialog(r);
        }

        // ------------------------------------------------------------------
        // Kiểm tra manifest
        // ------------------------------------------------------------------

        internal sealed class CheckResult
        {
            public bool Failed;
            public List<AvailableUpdate> Updates = new List<AvailableUpdate>();
            public string MessageVi = "";
            public string MessageEn = "";
        }

        /// <summary>Kiểm tra thủ công: luôn chạy, xếp hàng mọi bản mới trừ bản không bắt buộc đã bị bỏ qua.</summary>
        internal static CheckResult RunManualCheck()
        {
            var r = new CheckResult();
            // Built before the try so every message can list the installed versions, for example
            // "ABC 1.2, DEF 3.0".
            string installed = string.Join(", ", GetRegistered().Select(a => a.AppCode + " " + a.Version));
            try
            {
                // True ignores earlier skip and remind-later choices, so the user sees every newer
                // version.
                r.Updates = FindUpdates(true);
                MarkChecked();
                // Skipped non-mandatory versions are still listed but not queued; QueueInstalls
                // also returns early when AutoInstall is off.
                if (CheckFrequency != UpdateCheckFrequency.Never)
                    QueueInstalls(r.Updates.Where(u => u.Mandatory || !IsSkipped(u)));
                if (r.Updates.Count == 0)
                {
                    r.MessageVi = "Đang dùng phiên bản mới nhất: " + installed;
                    r.MessageEn = "You are up to date: " + installed;
                }
                else
                {
                    r.MessageVi = "Có " + r.Updates.Count + " plugin có phiên bản mới.";
                    r.MessageEn = r.Updates.Count == 1 ? "1 plugin has a new version."
                                  : r.Updates.Count + " plugins have a new version.";
                }
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                MarkChecked();
                r.MessageVi = "Máy chủ chưa công bố phiên bản mới nào. Đang dùng: " + installed;
                r.MessageEn = "No release has been published yet. Installed: " + installed;
            }
            catch (Exception ex)
            {
                // Any other error, including manifest parse failures, marks the result failed with
                // the exception text.
                r.Failed = true;
                r.MessageVi = "Không kiểm tra được cập nhật: " + ex.Message;
                r.MessageEn = "Could not check for updates: " + ex.Message;
            }
            return r;
        }

        private static void OnTimer()
        {
            try
            {
                if (!TryClaimCheck()) return;

                // False honours skip and remind-later choices, unlike the manual check.
                List<AvailableUpdate> updates = FindUpdates(false);
                // Without a captured dispatcher nothing is queued or shown, even when updates
                // exist.
                if (updates.Count == 0 || _ui == null) return;

                QueueInstalls(updates);
                // Không tự cài trong lúc CAD đang mở — hỏi trước, cài sau.
                _ui.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => Notify(updates)));
            }
            catch (Exception) { } // không bao giờ quăng lỗi ra ngoài timer
        }

        /// <summary>Toàn AppDomain chỉ có một lần kiểm tra cho mỗi kỳ hạn, dù nhiều plugin cùng chạy.</summary>
        private static bool TryClaimCheck()
        {
            lock (SharedLock)
            {
                // Ticks are stored boxed; a missing slot reads as 0, meaning no check yet in this
                // session.
                long lastTicks = AppDomain.CurrentDomain.GetData(SharedLastCheckKey) as long? ?? 0;
                DateTime? sessionCheck = lastTicks > 0 ? new DateTime(lastTicks, DateTimeKind.Utc) : (DateTime?)null;
                // The registry time survives restarts and drives the calendar frequencies; the
                // session time drives Always.
                if (!UpdateSchedule.IsDue(CheckFrequency, LastCheckUtc, sessionCheck, DateTime.UtcNow))
                    return false;
                // Claimed before any download, so a failing check still uses up this period, and
                // other plugins' timers that tick next see it as done.
                MarkChecked();
                return true;
            }
        }

        private static void MarkChecked()
        {
            // Writes both stores: the AppDomain slot for Always and the registry value for the
            // calendar frequencies.
            AppDomain.CurrentDomain.SetData(SharedLastCheckKey, DateTime.UtcNow.Ticks);
            RegSet(RegRoot, "LastCheckUtc", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        }

        private static void Notify(List<AvailableUpdate> updates)
        {
            try
            {
                WriteSummary(updates);
                // Created lazily and reused for later notifications.
                if (_notifier == null) _notifier = new UpdateNotifier();
                _notifier.Show(updates);
            }
            catch (Exception) { }
        }

        private static void WriteSummary(List<AvailableUpdate> updates)
        {
            Editor ed = AcApp.DocumentManager.MdiActiveDocument?.Editor;
            if (ed == null) return;
            foreach (AvailableUpdate u in updates)
                ed.WriteMessage("\n[MIVELIA] Có bản cập nhật {0}: {1} → {2}{3}{4}",
                    u.DisplayName, u.CurrentVersion, u.Latest.Version,
                    u.Mandatory ? " (bắt buộc)" : "",
                    IsQueued(u) ? " - sẽ tự cài khi đóng AutoCAD" : "");
            ed.WriteMessage("\n");
        }

        internal static bool IsQueued(AvailableUpdate u)
        {
            try
            {
                PendingInstall p = PendingInstall.Load(u.AppCode);
                // Only a pending record for exactly the latest version counts; a record for an
                // older version, or any load error, reads as not queued.
                return p != null && p.Version == u.Latest.Version;
            }
            catch { return false; }
        }

        private static bool IsSkipped(AvailableUpdate u)
        {
            // Exact string match, so a newer release than the skipped one is offered again.
            return RegGetString(RegRoot + @"\" + u.AppCode, "SkipVersion") == u.Latest.Version;
        }

        // ------------------------------------------------------------------
        // Cài ngầm: thành phần ngoài (MIVELIAUpdater.exe)
        // ------------------------------------------------------------------

        private static void QueueInstalls(IEnumerable<AvailableUpdate> updates, bool force = false)
        {
            // force, used by QueueInstall from the window, bypasses both AutoInstall and the Never
            // setting.
            if (!force && (!AutoInstall || CheckFrequency == UpdateCheckFrequency.Never)) return;
            bool any = false;
            foreach (AvailableUpdate u in updates)
            {
                // Items that cannot auto-install or are already queued get no new record, but an
                // already queued one still counts toward starting the tool.
                if (!u.CanAutoInstall || IsQueued(u)) { any |= IsQueued(u); continue; }
                try
                {
                    new PendingInstall
                    {
                        AppCode = u.AppCode,
                        Version = u.Latest.Version,
                        Url = u.Latest.Url,
                        Sha256 = u.Latest.Sha256.ToLowerInvariant(),
                        Size = u.Latest.Size,
                        Target = u.BundleDir,
                        CreatedUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                    }.Save();
                    any = true;
                }
                catch (Exception) { }
            }
            // The tool is only started when at least one install is pending.
            if (!any) return;

            // Read here, before the pool thread runs, so a later manifest cannot change which tool
            // this job verifies; null means an existing tool file is accepted.
            UpdaterTool tool = _lastTool;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    if (EnsureTool(tool)) StartTool("--prepare");
                }
                catch (Exception) { }
            });
        }

        internal static void QueueInstall(AvailableUpdate u)
        {
            QueueInstalls(new[] { u }, force: true);
        }

        internal static void CancelInstall(AvailableUpdate u)
        {
            try { PendingInstall.Delete(u.AppCode); } catch (Exception) { }
        }

        /// <summary>
        /// Returns whether the tool file exists after making sure it matches tool.Sha256. With no
        /// tool description it only reports whether a file exists; a matching file is kept without
        /// downloading.
        /// </summary>
        private static bool EnsureTool(UpdaterTool tool)
        {
            string path = PendingInstall.ToolPath;
            bool exists = File.Exists(path);
            if (tool == null) return exists;
            if (exists && string.Equals(PendingInstall.Sha256Of(path), tool.Sha256, StringComparison.OrdinalIgnoreCase))
                return true;

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // A unique temporary name keeps concurrent downloads from writing the same file.
            string tmp = path + "." + Guid.NewGuid().ToString("N") + ".download";
            DownloadFile(tool.Url, tmp);
            // A hash mismatch deletes the download and throws; every caller swallows the
            // exception, so no tool is started.
            if (!string.Equals(PendingInstall.Sha256Of(tmp), tool.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(tmp);
                throw new InvalidDataException("MIVELIAUpdater.exe tải về sai SHA-256");
            }
            try
            {
                // Bản đang được tiến trình khác dùng có thể không ghi đè được — lần gọi sau thử lại.
                if (exists) File.Delete(path);
                File.Move(tmp, path);
            }
            catch (IOException) { File.Delete(tmp); }
            return File.Exists(path);
        }

        private static void StartTool(string args)
        {
            string exe = PendingInstall.ToolPath;
            // Missing executable means nothing is launched and no error is raised; the started
            // process is not waited on.
            if (!File.Exists(exe)) return;
            Process.Start(new ProcessStartInfo(exe, args)
            {
                UseShellExecute = false, CreateNoWindow = true, WorkingDirectory = Path.GetDirectoryName(exe),
            });
        }

        // ------------------------------------------------------------------
        // Kết quả cài + xác nhận sau khi khởi động lại
        // ------------------------------------------------------------------

        private static void OnFirstIdle(object sender, EventArgs e)
        {
            if (!IsVinaCAD) UnhookIdle();  // sự kiện này chỉ cần một lần

            try
            {
                UpdateResult result = UpdateResult.Take();
                if (result == null || result.IsEmpty) return;

                DateTime finished;
                // Results finished more than 14 days ago are dropped; an unparsable time still
                // gets shown.
                if (DateTime.TryParse(result.FinishedUtc, CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind, out finished)
                    && DateTime.UtcNow - finished.ToUniversalTime() > TimeSpan.FromDays(14))
                    return;  // kết quả cũ — không hiện lại

                string title, body;
                result.Describe(out title, out body);
                if (result.Failed.Count > 0)
                {
                    // Text before the first colon of the first failed entry is taken as the app
                    // code, so an entry "ABC: ..." suggests the command ABCUPDATE.
                    string code = result.Failed[0].Split(':')[0].Trim();
                    body += "\nGõ lệnh " + code + "UPDATE để thử lại, chi tiết trong " + "%LOCALAPPDATA%\\MIVELIA\\Updates\\log.txt.";
                }

                Editor ed = AcApp.DocumentManager.MdiActiveDocument?.Editor;
                // Drops the title's first word; with no space IndexOf gives -1, so the whole title
                // is kept.
                ed?.WriteMessage("\n[MIVELIA] " + title.Substring(title.IndexOf(' ') + 1) + "\n" + body + "\n");
                // Toast stays 15 s when anything failed or is still waiting, otherwise 8 s.
                MiveliaToast.ShowToast(title, body, (result.Failed.Count > 0 || result.Waiting.Count > 0) ? 15000 : 8000);
            }
            catch (Exception) { }
        }

        internal static bool IsVinaCAD
        {
            get
            {
                // Detected once and cached: true when the assembly holding the Database type has a
                // name starting with TD_Mgd.
                if (_isVinaCAD == null)
                {
                    string assemblyName = typeof(ZwSoft.ZwCAD.DatabaseServices.Database).Assembly.GetName().Name ?? "";
                    _isVinaCAD = assemblyName.StartsWith("TD_Mgd", StringComparison.OrdinalIgnoreCase);
                }
                return (bool)_isVinaCAD;
            }
        }

        private static bool? _isVinaCAD;

        // Giữ NoInlining để CLR chỉ resolve các sự kiện ZwCAD/VinaCAD khi hook được gọi.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void HookAcad()
        {
            // QuitWillStart triggers the installer launch; Idle delivers the first-idle report and
            // is then removed by OnFirstIdle.
            AcApp.QuitWillStart += OnQuitWillStart;
            AcApp.Idle += OnFirstIdle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void UnhookIdle()
        {
            AcApp.Idle -= OnFirstIdle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void HookQuitVinaCAD()
        {
            // A lambda handler is attached, so this hook cannot be removed later.
            AcApp.BeginQuit += (sender, e) => OnQuitWillStart(sender, EventArgs.Empty);
        }

        private static void OnQuitWillStart(object sender, EventArgs e)
        {
            try
            {
                PruneStalePending();
                // With nothing pending or no tool on disk, nothing is launched and the shared flag
                // stays unset.
                if (PendingInstall.LoadAll().Count == 0 || !File.Exists(PendingInstall.ToolPath)) return;
                lock (SharedLock)
                {
                    // The flag is never cleared, so only the first quit handler to get here
                    // launches the installer, even when several plugin copies handle quit.
                    if (AppDomain.CurrentDomain.GetData(SharedInstallerLaunchedKey) != null) return;
                    AppDomain.CurrentDomain.SetData(SharedInstallerLaunchedKey, true);
                }
                // Passing this process id lets the tool wait for CAD to exit before overwriting
                // bundles.
                StartTool("--install --wait-pid " + Process.GetCurrentProcess().Id);
            }
            catch (Exception) { }
        }

        /// <summary>Hàng kẹt mà plugin đã đổi sang bản bằng/mới hơn rồi — bỏ trước khi tiến trình ngoài thấy.</summary>
        private static void PruneStalePending()
        {
            try
            {
                // The shared table is keyed case-insensitively, so app codes here are unique and
                // ToDictionary cannot hit duplicates.
                var byCode = GetRegistered().ToDictionary(a => a.AppCode, StringComparer.OrdinalIgnoreCase);
                foreach (PendingInstall p in PendingInstall.LoadAll())
                {
                    RegisteredApp a;
                    // A record is dropped when the installed version is equal or newer, e.g.
                    // installed 2.1 and pending 2.0; records for unregistered apps or empty
                    // versions stay.
                    if (byCode.TryGetValue(p.AppCode, out a) && !string.IsNullOrEmpty(a.Version)
                        && UpdateManifest.CompareVersion(a.Version, p.Version) >= 0)
                        PendingInstall.Delete(p.AppCode);
                }
            }
            catch (Exception) { }
        }

        private static void RefreshToolInBackground(UpdaterTool tool)
        {
            // Only refreshes a tool that is already present; the first download is left to
            // QueueInstalls.
            if (tool == null || !File.Exists(PendingInstall.ToolPath)) return;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { EnsureTool(tool); }
                catch (Exception) { }
            });
        }

        // ------------------------------------------------------------------
        // Kiểm tra manifest
        // ------------------------------------------------------------------

        /// <summary>Có ghi đè trong HKCU\Software\MIVELIA\Updater\ManifestUrl (dùng khi thử nội bộ). Đường dẫn cục bộ cũng được.</summary>
        public static string EffectiveManifestUrl
        {
            get
            {
                string o = RegGetString(RegRoot, "ManifestUrl");
                // Blank or whitespace values fall back to the default URL.
                return !string.IsNullOrWhiteSpace(o) ? o.Trim() : ManifestUrl;
            }
        }

        /// <param name="ignoreUserChoices">Kiểm tra thủ công: đòi lại cả bản đã bỏ qua / đã bấm nhắc sau.</param>
        public static List<AvailableUpdate> FindUpdates(bool ignoreUserChoices)
        {
            // Download and parse errors propagate to the caller; OnTimer swallows them and
            // RunManualCheck reports them.
            UpdateManifest manifest = UpdateManifest.Parse(DownloadString(EffectiveManifestUrl));
            // A manifest without an updater section keeps the previously seen tool.
            if (manifest.Updater != null) _lastTool = manifest.Updater;
            PruneStalePending();
            RefreshToolInBackground(manifest.Updater);
            var list = new List<AvailableUpdate>();
            foreach (RegisteredApp app in GetRegistered())
            {
                UpdateEntry e;
                // Registered apps missing from the manifest are skipped, as are versions not
                // strictly newer.
                if (!manifest.Apps.TryGetValue(app.AppCode, out e)) continue;
                if (UpdateManifest.CompareVersion(e.Version, app.Version) <= 0) continue;

                // Mandatory when the installed version is below MinVersion, e.g. installed 1.0,
                // minimum 1.5, latest 2.0; mandatory updates ignore skip and remind choices.
                bool mandatory = !string.IsNullOrEmpty(e.MinVersion)
                                 && UpdateManifest.CompareVersion(app.Version, e.MinVersion) < 0;
                if (!ignoreUserChoices && !mandatory)
                {
                    string key = RegRoot + @"\" + app.AppCode;
                    DateTime after;
                    // Skipped when this exact version was skipped, or while the remind-after time
                    // is still in the future.
                    if (RegGetString(key, "SkipVersion") == e.Version
                        || (DateTime.TryParse(RegGetString(key, "RemindAfterUtc"), CultureInfo.InvariantCulture,
                                DateTimeStyles.RoundtripKind, out after) && DateTime.UtcNow < after))
                        continue;
                }

                list.Add(new AvailableUpdate
                {
                    AppCode = app.AppCode,
                    DisplayName = app.DisplayName,
                    CurrentVersion = app.Version,
                    BundleDir = app.BundleDir,
                    Latest = e,
                    Mandatory = mandatory,
                });
            }
            return list;
        }

        // ------------------------------------------------------------------
        // Hành động từ cửa sổ xác nhận
        // ------------------------------------------------------------------

        internal static void SkipVersion(AvailableUpdate u)
        {
            // Skipping records the version and drops any pending install for the app, mandatory or
            // not.
            RegSetString(RegRoot + @"\" + u.AppCode, "SkipVersion", u.Latest.Version);
            CancelInstall(u);
        }

        internal static void RemindLater(AvailableUpdate u, TimeSpan delay)
        {
            RegSetString(RegRoot + @"\" + u.AppCode, "RemindAfterUtc", DateTime.UtcNow.Add(delay).ToString("o", CultureInfo.InvariantCulture));
            if (!u.Mandatory) CancelInstall(u);  // bản bắt buộc vẫn giữ hàng chờ cài
        }

        internal static void OpenDownload(AvailableUpdate u)
        {
            if (string.IsNullOrEmpty(u.OpenUrl)) return;
            Process.Start(new ProcessStartInfo(u.OpenUrl) { UseShellExecute = true });
        }

        private static string DownloadString(string url)
        {
            // Non-http values are read as local files; a leading byte-order mark is removed in
            // both branches.
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return File.ReadAllText(url, Encoding.UTF8).TrimStart('\uFEFF');  // đường dẫn cục bộ (thử nội bộ)
            // A changing ticks query parameter makes each request a distinct URL, so cached copies
            // are not reused; 15 s timeout.
            using (var resp = OpenUrl(url + "?t=" + DateTime.UtcNow.Ticks, 15000))
            using (var s = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return s.ReadToEnd().TrimStart('\uFEFF');
        }

        private static void DownloadFile(string url, string path)
        {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                // Local source is copied over any existing file.
                File.Copy(url, path, true);
                return;
            }
            // Larger 60 s timeout for the file download.
            using (var resp = OpenUrl(url, 60000))
            using (var src = resp.GetResponseStream())
            using (var dst = File.Create(path))
                src.CopyTo(dst);
        }

        private static HttpWebResponse OpenUrl(string url, int timeoutMs)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Timeout = timeoutMs;
            req.ReadWriteTimeout = timeoutMs;
            req.UserAgent = "MIVELIA.Updater";
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return (HttpWebResponse)req.GetResponse();
        }

        // ------------------------------------------------------------------
        // Đăng ký plugin (dùng chung trong cả AppDomain CAD)
        // ------------------------------------------------------------------

        private static void Register(string appCode, string displayName, string version, string bundleDir)
        {
            // Lock keeps two plugins starting at once from each creating a separate table.
            lock (SharedLock)
            {
                var apps = AppDomain.CurrentDomain.GetData(SharedAppsKey)
                    as System.Collections.Concurrent.ConcurrentDictionary<string, string[]>;
                if (apps == null)
                {
                    apps = new System.Collections.Concurrent.ConcurrentDictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                    AppDomain.CurrentDomain.SetData(SharedAppsKey, apps);
                }
                // Entry layout is [code, name, version, bundleDir] with nulls turned into ""; a
                // later Start with the same code replaces the entry.
                apps[appCode] = new[] { appCode, displayName ?? appCode, version ?? "", bundleDir ?? "" };
            }
        }

        internal static List<RegisteredApp> GetRegistered()
        {
            var apps = AppDomain.CurrentDomain.GetData(SharedAppsKey)
                as System.Collections.Concurrent.ConcurrentDictionary<string, string[]>;
            if (apps == null) return new List<RegisteredApp>();
            // Sorted by app code so summaries and messages list apps in a stable order.
            return apps.Values
                .Select(v => new RegisteredApp { AppCode = v[0], DisplayName = v[1], Version = v[2], BundleDir = v[3] })
                .OrderBy(a => a.AppCode)
                .ToList();
        }

        /// <summary>Phiên bản đang cài của một DLL (theo PackageContents.xml của bundle chứa nó, nếu có) và thư mục bundle.</summary>
        public static string ReadInstalledVersion(Assembly asm, out string bundleDir)
        {
            string name;
            return ReadBundleInfo(asm, out bundleDir, out name);
        }

        /// <summary>
        /// Returns the AppVersion of the nearest PackageContents.xml, setting the bundle folder and
        /// name from that file; otherwise the assembly version.
        /// </summary>
        private static string ReadBundleInfo(Assembly asm, out string bundleDir, out string bundleName)
        {
            bundleDir = null;
            bundleName = null;
            var d = new DirectoryInfo(Path.GetDirectoryName(asm.Location));
            // Checks the DLL's folder and up to three parents, e.g. Contents\Windows, Contents and
            // the bundle root for a DLL in Contents\Windows.
            for (int i = 0; i < 4 && d != null; i++, d = d.Parent)
            {
                string xml = Path.Combine(d.FullName, "PackageContents.xml");
                if (!File.Exists(xml)) continue;
                bundleDir = d.FullName;
                XElement root = XDocument.Load(xml).Root;
                bundleName = (string)root?.Attribute("Name");
                string v = (string)root?.Attribute("AppVersion");
                if (!string.IsNullOrEmpty(v)) return v;
                // The first XML found ends the search even without AppVersion, keeping its folder
                // as the bundle directory.
                break;
            }
            return asm.GetName().Version.ToString(); // không có AppVersion: dùng phiên bản assembly
        }

        // ------------------------------------------------------------------
        // Registry helpers
        // ------------------------------------------------------------------

        private static int RegGet(string key, string name, int def)
        {
            // Returns the default when the key is missing or the value is not a DWORD.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                return k?.GetValue(name) is int i ? i : def;
        }

        private static void RegSet(string key, string name, int value)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                k.SetValue(name, value, RegistryValueKind.DWord);
        }

        private static string RegGetString(string key, string name)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                return k?.GetValue(name) as string;
        }

        private static void RegSet(string key, string name, string value)
        {
            RegSetString(key, name, value);
        }

        private static void RegSetString(string key, string name, string value)
        {
            // Creates the key if needed; null is stored as an empty string.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                k.SetValue(name, value ?? "", RegistryValueKind.String);
        }

        internal sealed class RegisteredApp
        {
            public string AppCode, DisplayName, Version, BundleDir;
        }
    }
}
