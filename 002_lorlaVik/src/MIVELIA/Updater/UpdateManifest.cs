/*
 * Turns manifest JSON into typed update data: an optional updater-tool record and a
 * case-insensitive map of per-app entries keyed by app code. Parse walks the MiniJson tree, reads
 * text fields through Str, truncates size doubles to long, and drops records missing what they
 * need. CompareVersion orders version strings by their numeric parts, which Parts extracts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MIVELIA.Updater
{
    /// <summary>
    /// Đọc manifest.json bằng MiniJson.
    ///
    /// MiniJson trả mọi số ra double: caller bắt buộc (long) trước khi gán.
    /// </summary>
    public sealed class UpdateManifest
    {
        public string GeneratedAt;
        public UpdaterTool Updater;
        /// <summary>
        /// Lookups by app code ignore case, matching how MiniJson keys objects.
        /// </summary>
        public Dictionary<string, UpdateEntry> Apps =
            new Dictionary<string, UpdateEntry>(StringComparer.OrdinalIgnoreCase);

        public static UpdateManifest Parse(string json)
        {
            var root = MiniJson.Parse(json) as Dictionary<string, object>;
            // A root that is not an object, such as an array, throws instead of yielding an empty
            // manifest.
            if (root == null) throw new FormatException("manifest.json không hợp lệ");

            var m = new UpdateManifest { GeneratedAt = Str(root, "generatedAt") };

            if (root.TryGetValue("updater", out var u) && u is Dictionary<string, object> ud)
            {
                m.Updater = new UpdaterTool
                {
                    Version = Str(ud, "version"),
                    Url     = Str(ud, "url"),
                    Sha256  = Str(ud, "sha256"),
                    Size    = ud.TryGetValue("size", out var us) && us is double d1 ? (long)d1 : 0
                };
                // The updater record is kept only when it has both url and sha256. Otherwise
                // Updater is null, just as when the key is absent.
                if (string.IsNullOrEmpty(m.Updater.Url) || string.IsNullOrEmpty(m.Updater.Sha256))
                    m.Updater = null;
            }

            if (root.TryGetValue("apps", out var a) && a is Dictionary<string, object> apps)
            {
                foreach (var kv in apps)
                {
                    // Values under apps that are not objects are skipped silently.
                    if (!(kv.Value is Dictionary<string, object> o)) continue;
                    var e = new UpdateEntry
                    {
                        AppCode        = kv.Key,
                        Version        = Str(o, "version"),
                        MinVersion     = Str(o, "minVersion"),
                        Url            = Str(o, "url"),
                        PageUrl        = Str(o, "pageUrl"),
                        Sha256         = Str(o, "sha256"),
                        Size           = o.TryGetValue("size", out var sz) && sz is double d ? (long)d : 0,
                        Notes          = Str(o, "notes"),
                        PublishedAt    = Str(o, "publishedAt"),
                        BundleFolder   = Str(o, "bundleFolder")
                    };
                    // An entry without a version is dropped, so every entry in Apps has a
                    // non-empty Version.
                    if (!string.IsNullOrEmpty(e.Version)) m.Apps[kv.Key] = e;
                }
            }
            return m;
        }

        /// <summary>Khóa thiếu hoặc null → null; giá trị không phải chuỗi được đổi ra chuỗi.</summary>
        private static string Str(Dictionary<string, object> d, string key)
        {
            // A number such as 2 becomes "2" and 1.5 becomes "1.5", using the invariant culture.
            return d.TryGetValue(key, out var v) && v != null
                ? (v as string) ?? Convert.ToString(v, CultureInfo.InvariantCulture)
                : null;
        }

        /// <summary>So sánh major.minor.patch theo số. -1 / 0 / 1.</summary>
        public static int CompareVersion(string a, string b)
        {
            var pa = Parts(a);
            var pb = Parts(b);
            // Missing trailing parts count as 0, so "1.2" equals "1.2.0". For "1.10" against "1.9"
            // the parts are [1,10] and [1,9], and 10 > 9 gives 1.
            int n = Math.Max(pa.Count, pb.Count);
            for (int i = 0; i < n; i++)
            {
                long x = i < pa.Count ? pa[i] : 0;
                long y = i < pb.Count ? pb[i] : 0;
                if (x != y) return x < y ? -1 : 1;
            }
            return 0;
        }

        private static List<long> Parts(string v)
        {
            var list = new List<long>();
            if (string.IsNullOrEmpty(v)) return list;
            // Surrounding whitespace and leading v or V are removed, and the string is split on
            // '.', '-' and '+'. So "v2.0.1-beta" gives [2,0,1,0].
            foreach (var p in v.Trim().TrimStart('v', 'V').Split('.', '-', '+'))
            {
                // TryParse leaves n at 0 on failure, so non-numeric segments count as 0.
                long.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n);
                list.Add(n);
            }
            return list;
        }
    }
}
