/*
 * Stores one pending plugin update per AppCode as a JSON file in the pending folder, so the record
 * survives the host program closing. Save writes ToJson output to a .tmp file and then swaps it
 * into place. Load, LoadAll and FromJson read files back through MiniJson, and Delete removes a
 * file. Every path is built from UpdatesRoot, which an environment variable can redirect; ToolPath
 * ignores that variable. Sha256Of gives a file's digest as lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Một bản CHỜ cài — ghi file để sống sót qua việc đóng AutoCAD.
    /// Mỗi plugin (theo AppCode) có đúng một file chờ trong thư mục pending.
    /// </summary>
    public sealed class PendingInstall
    {
        public const string StateQueued = "queued";   // vừa đăng ký, chưa tải
        public const string StateStaged = "staged";   // đã tải + kiểm hash, đợi đóng AutoCAD
        public const string StateError = "error";     // lỗi → hiện cho user

        public string AppCode;
        public string Version;
        public string Url;
        public string Sha256;
        public long Size;
        public string Target;
        /// <summary>
        /// New instances start as queued, and FromJson falls back to queued when a file has no
        /// state.
        /// </summary>
        public string State = StateQueued;
        public string StagedDir;   // thư mục bản mới đã tải + giải nén
        public string Error;
        public string CreatedUtc;

        public static string UpdatesRoot
        {
            get
            {
                // When MIVELIA_UPDATES_ROOT is set, its value replaces the local-app-data default.
                // Pending files, work folders and last-result.json all move with it.
                return Environment.GetEnvironmentVariable("MIVELIA_UPDATES_ROOT") ??
                       Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "MIVELIA", "Updates");
            }
        }

        public static string PendingDir { get { return Path.Combine(UpdatesRoot, "pending"); } }

        /// <summary>Vị trí cố định để luôn tìm thấy MIVELIAUpdater.exe.</summary>
        public static string ToolPath
        {
            get
            {
                // Deliberately ignores MIVELIA_UPDATES_ROOT so the tool is always at one fixed
                // path.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "MIVELIA", "Updater", "MIVELIAUpdater.exe");
            }
        }

        /// <summary>
        /// The file name is just AppCode plus ".json", so each app code has one file, and saving
        /// again for the same code replaces it.
        /// </summary>
        public string FilePath { get { return Path.Combine(PendingDir, AppCode + ".json"); } }
        /// <summary>
        /// Work folders nest by app code, then version; for example, app ABC at version 1.2.0 uses
        /// UpdatesRoot\ABC\1.2.0.
        /// </summary>
        public string WorkDir { get { return Path.Combine(UpdatesRoot, AppCode, Version); } }

        public void Save()
        {
            // The folder is created first; otherwise writing the temp file fails on a fresh
            // machine.
            Directory.CreateDirectory(PendingDir);
            var tmp = FilePath + ".tmp";
            // The full content is written as UTF-8 without a BOM to the .tmp file first. A failure
            // during this write leaves the previous JSON file untouched.
            File.WriteAllText(tmp, ToJson(), new System.Text.UTF8Encoding(false));
            // File.Move does not overwrite an existing target, so the old file is removed just
            // before the move.
            if (File.Exists(FilePath)) File.Delete(FilePath);
            File.Move(tmp, FilePath);
        }

        public static PendingInstall Load(string appCode)
        {
            var p = Path.Combine(PendingDir, appCode + ".json");
            // A missing file gives null. A corrupt file throws to the caller, unlike in LoadAll.
            return File.Exists(p) ? FromJson(File.ReadAllText(p, System.Text.Encoding.UTF8)) : null;
        }

        public static List<PendingInstall> LoadAll()
        {
            var list = new List<PendingInstall>();
            if (!Directory.Exists(PendingDir)) return list;
            // Only *.json files match, so leftover .tmp files are never read as records.
            foreach (var f in Directory.GetFiles(PendingDir, "*.json"))
            {
                try
                {
                    var p = FromJson(File.ReadAllText(f, System.Text.Encoding.UTF8));
                    // Files that parse to something other than an object, or that lack appCode,
                    // are skipped.
                    if (p != null && !string.IsNullOrEmpty(p.AppCode)) list.Add(p);
                }
                catch { /* file hỏng → bỏ qua */ }
            }
            return list;
        }

        public static void Delete(string appCode)
        {
            var p = Path.Combine(PendingDir, appCode + ".json");
            if (File.Exists(p)) File.Delete(p);
        }

        // ---- JSON (nối dòng tay) ------------
        public string ToJson()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("{\n");
            Field(sb, "appCode", AppCode);
            Field(sb, "version", Version);
            Field(sb, "url", Url);
            Field(sb, "sha256", Sha256);
            // Size is written as a bare invariant-culture number; every other field is a quoted
            // string or null.
            sb.Append("  \"size\": ").Append(Size.ToString(CultureInfo.InvariantCulture)).Append(",\n");
            Field(sb, "target", Target);
            Field(sb, "state", State);
            Field(sb, "stagedDir", StagedDir);
            Field(sb, "error", Error);
            // The last field gets no trailing comma, because MiniJson would then look for another
            // key and fail on the closing brace.
            Field(sb, "createdUtc", CreatedUtc, last: true);
            sb.Append("}\n");
            return sb.ToString();
        }

        public static PendingInstall FromJson(string json)
        {
            // A leading BOM character is stripped, since char.IsWhiteSpace does not treat U+FEFF
            // as whitespace and MiniJson would reject it.
            var obj = MiniJson.Parse(json.TrimStart('\uFEFF')) as Dictionary<string, object>;
            if (obj == null) return null;
            Func<string, string> s = k =>
            {
                object v;
                // Values that are present but not strings, such as numbers or bools, read as null.
                return obj.TryGetValue(k, out v) ? v as string : null;
            };
            // MiniJson returns size as a double, which is truncated to long here. A missing or
            // non-numeric size gives 0.
            return new PendingInstall
            {
                AppCode = s("appCode"), Version = s("version"), Url = s("url"), Sha256 = s("sha256"),
                Size = obj.TryGetValue("size", out var sz) && sz is double d ? (long)d : 0,
                Target = s("target"), State = s("state") ?? StateQueued,
                StagedDir = s("stagedDir"), Error = s("error"), CreatedUtc = s("createdUtc")
            };
        }

        private static void Field(System.Text.StringBuilder sb, string name, string value, bool last = false)
        {
            sb.Append("  \"").Append(name).Append("\": ");
            AppendJsonString(sb, value);
            sb.Append(last ? "\n" : ",\n");
        }

        internal static void AppendJsonString(System.Text.StringBuilder sb, string value)
        {
            // Null becomes the JSON literal null, and FromJson reads that back as null.
            if (value == null) { sb.Append("null"); return; }
            sb.Append('"');
            foreach (var c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        public static string Sha256Of(string path)
        {
            // BitConverter gives "AB-CD-...", which is turned into 64 lowercase hex characters
            // with no separators.
            using (var sha = System.Security.Cryptography.SHA256.Create())
            using (var fs = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
        }
    }
}
