/*
 * Decides whether the plugin is licensed and fills the display fields UserName, EXP and Licstype.
 * CheckLocal tries four sources in order, stopping at the first that succeeds: a store session
 * flag, a five-minute cached result, the native unified verification, and any .ajslic file beside
 * the assembly; Apply records whichever one succeeds. CheckOnline adds a store step. It reads the
 * signed-in account id, posts it to the activation server, activates the returned token as an
 * offline key and then reruns CheckLocal. If the server cannot be reached, it falls back to a
 * direct entitlement query instead. All state is static and shared by every caller, and
 * StoreLastMessage carries the last failure text from the network helpers up to CheckOnline.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MIVELIA.License.Client.ManagedWrapper;
using lorlaVik;

namespace TraceBoundary
{
    /// <summary>
    /// Plugin licensing.
    /// <para>CheckAll()   = native license / offline key only.</para>
    /// <para>CheckOnline() = native license, then the store account signed in to the CAD application
    /// (ONLINEUSERID → activation API token → offline key activation).</para>
    /// </summary>
    internal static class Lics
    {
        /// <summary>
        /// Last successful verification. CheckLocal reuses it only while it is valid and younger
        /// than CacheWindow, and sets it back to null whenever every source fails.
        /// </summary>
        public static VerificationResult LastResult = null;
        /// <summary>
        /// Time of the last Apply; MinValue makes the cache test fail until a result has been
        /// applied.
        /// </summary>
        static DateTime _lastValidUtc = DateTime.MinValue;
        /// <summary>
        /// Example: a result applied four minutes ago lets CheckLocal return true without calling
        /// the native library; at six minutes it verifies again.
        /// </summary>
        static readonly TimeSpan CacheWindow = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Limits WarnNoLicense to one message per process until Reset clears it.
        /// </summary>
        static bool _warned = false;

        /// <summary>
        /// Display fields, overwritten by Apply or CheckAutodeskDirect on each success and left
        /// unchanged on failure.
        /// </summary>
        public static string UserName = "";
        public static DateTime EXP = TraceBoundary.Build.Date;
        public static string Licstype = "None";

        // ---------------- Public API ----------------

        /// <summary>Check without network access.</summary>
        public static bool CheckAll()
        {
            if (CheckLocal())
            {
                return true;
            }

            // Never touches the network, and the warning prints at most once.
            WarnNoLicense();
            return false;
        }

        /// <summary>Full check including the store account.</summary>
        public static bool CheckOnline()
        {
            if (CheckLocal())
            {
                return true;
            }

            // CheckLocal runs again because store activation installs the key locally rather than
            // filling LastResult. After a direct entitlement match, StoreSessionOk makes this
            // second call succeed at once.
            if (TryActivateFromStore() && CheckLocal())
            {
                return true;
            }

            // A throttled store attempt returns false without changing StoreLastMessage, so the
            // previous failure text is printed again here.
            if (!string.IsNullOrEmpty(StoreLastMessage))
            {
                lorlaVik.AutoCad.EDs.Princ("\n[MIVELIA TBTP] Store: " + StoreLastMessage, "");
            }

            WarnNoLicense();
            return false;
        }

        internal static bool CheckLocal()
        {
            // Set only by CheckAutodeskDirect and left untouched by Reset, so once it is true
            // every later check passes here.
            if (StoreSessionOk)
            {
                return true;
            }

            if (LastResult != null && LastResult.IsValid
                && (DateTime.UtcNow - _lastValidUtc) < CacheWindow)
            {
                return true;
            }

            try
            {
                // Apply returns false for a null or invalid result, so an invalid native answer
                // falls through to the offline files just as an exception does.
                if (Apply(MiveliaLicenseProxy.VerifyUnified("TBTP")))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Native license unavailable — fall back to offline files.
            }

            try
            {
                // Offline license files are looked up only in the folder the plugin assembly was
                // loaded from.
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    // Files are tried in the order the file system returns them. The first valid
                    // one wins, and its type is recorded as offline whatever type the file itself
                    // reports.
                    foreach (string file in Directory.GetFiles(folder, "*.ajslic"))
                    {
                        if (Apply(MiveliaLicenseProxy.ActivateOfflineFile(file), "Offline (.ajslic)"))
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }

            // Clearing the cache here keeps a stale success from being reused once every source
            // has failed.
            LastResult = null;
            return false;
        }

        static void WarnNoLicense()
        {
            if (_warned)
            {
                return;
            }

            _warned = true;
            lorlaVik.AutoCad.EDs.Princ(Defs.T(
                "\n[MIVELIA TBTP] Chưa có bản quyền hợp lệ. Mua/dùng thử trên Autodesk App Store (đăng nhập Autodesk Account trong AutoCAD), hoặc gõ TBTPREGISTER để đăng ký / TBTPACTIVATE để nhập mã kích hoạt.",
                "\n[MIVELIA TBTP] No valid license. Get it on Autodesk App Store (sign in to Autodesk Account in AutoCAD), or type TBTPREGISTER to register / TBTPACTIVATE to enter an activation key."), "");
        }

        /// <summary>
        /// Records a valid result and its time for the cache, then derives the display fields.
        /// UserName prefers CustomerName, then LicenseKey, then a fixed label, and a missing expiry
        /// becomes a fixed far-future date. Licstype takes typeOverride first, otherwise
        /// LicenseType unless it is empty or "None", otherwise the mode: LicenseType "None" with
        /// mode X gives "Native (X)".
        /// </summary>
        static bool Apply(VerificationResult result, string typeOverride = null)
        {
            if (result == null || !result.IsValid)
            {
                return false;
            }

            LastResult = result;
            _lastValidUtc = DateTime.UtcNow;
            UserName = !string.IsNullOrEmpty(result.CustomerName) ? result.CustomerName
                     : (!string.IsNullOrEmpty(result.LicenseKey) ? result.LicenseKey : "MIVELIA TBTP User");
            EXP = result.ExpiresAtUtc ?? new DateTime(2099, 12, 31);
            Licstype = typeOverride
                       ?? (!string.IsNullOrEmpty(result.LicenseType) && result.LicenseType != "None"
                               ? result.LicenseType
                               : "Native (" + result.LicenseMode + ")");
            return true;
        }

        /// <summary>
        /// Forces the next CheckLocal to verify again and lets the no-license warning show once
        /// more; StoreSessionOk and the store retry timer are kept.
        /// </summary>
        internal static void Reset()
        {
            LastResult = null;
            _lastValidUtc = DateTime.MinValue;
            _warned = false;
        }

        public static bool CheckOffline()
        {
            return CheckLocal();
        }


        // ---------------- Store (HTTPS API) ----------------
        //   1. userId = ONLINEUSERID (the signed-in cloud account)
        //   2. POST to the activation API → activate token
        //   3. ActivateOfflineKey activates the license locally

        const string StoreAppId = "YOUR_STORE_APP_ID";
        const string StoreActivateUrl = "https://license-server.example/api/store/activate";
        const string AutodeskEntitlementUrl = "https://apps.autodesk.com/webservices/checkentitlement";
        const int StoreTimeoutMs = 8000;
        /// <summary>
        /// After an attempt for an account, further store attempts for that same account are
        /// skipped for this long; a success resets the timer.
        /// </summary>
        static readonly TimeSpan StoreRetryAfterFailure = TimeSpan.FromMinutes(30);

        internal static bool StoreSessionOk = false;
        /// <summary>
        /// Account and time of the last store attempt, used by the throttle in
        /// TryActivateFromStore.
        /// </summary>
        static DateTime _storeLastAttemptUtc = DateTime.MinValue;
        static string _storeLastUserId = "";
        /// <summary>
        /// Written by TryActivateFromStore and HttpRequest, then read and printed by CheckOnline;
        /// it is emptied after a store success.
        /// </summary>
        public static string StoreLastMessage = "";

        /// <summary>
        /// Returns the trimmed ONLINEUSERID system variable of the host CAD application, or an
        /// empty string when it is unset or reading it throws.
        /// </summary>
        public static string GetAutodeskUserId()
        {
            try
            {
                return ZwSoft.ZwCAD.ApplicationServices.Core.Application.GetSystemVariable("ONLINEUSERID")?.ToString()?.Trim() ?? "";
            }
            catch
            {
                return "";
            }
        }

        internal static bool TryActivateFromStore()
        {
            string userId = GetAutodeskUserId();
            if (string.IsNullOrEmpty(userId))
            {
                StoreLastMessage = Defs.T("Chưa đăng nhập Autodesk Account trong AutoCAD", "Not signed in to Autodesk Account in AutoCAD");
                return false;
            }
            // Example: a failed attempt for one account blocks retries for that same account for
            // thirty minutes, while signing in with a different id tries again at once.
            if (userId == _storeLastUserId && (DateTime.UtcNow - _storeLastAttemptUtc) < StoreRetryAfterFailure)
            {
                return false;
            }
            // The attempt is recorded before any network call, so failures of every kind count
            // toward the throttle.
            _storeLastUserId = userId;
            _storeLastAttemptUtc = DateTime.UtcNow;

            // --- A. Website flow: activate token → offline key activation ---
            string resp = PostStoreActivation(userId);
            // HttpRequest also returns the JSON bodies of error responses, so only an unreachable
            // server or a non-JSON error reaches the fallback.
            if (string.IsNullOrEmpty(resp))
            {
                // Server unreachable — direct entitlement fallback.
                return CheckAutodeskDirect(userId);
            }
            // When the server refuses, StoreLastMessage takes the message field, or the code field
            // when the message is empty.
            if (!JsonBool(resp, "success"))
            {
                string code = JsonString(resp, "code");
                string message = JsonString(resp, "message");
                StoreLastMessage = string.IsNullOrEmpty(message) ? code : message;
                return false;
            }
            string token = JsonString(resp, "token");
            if (string.IsNullOrEmpty(token))
            {
                StoreLastMessage = "Server returned no token";
                return false;
            }
            try
            {
                // Success here only means the token was accepted; the display fields are left for
                // CheckOnline's following CheckLocal call to fill.
                var r = MiveliaLicenseProxy.ActivateOfflineKey(token);
                if (r == null || !r.IsValid)
                {
                    StoreLastMessage = r?.Message ?? "Invalid token";
                    return false;
                }
            }
            catch (Exception ex)
            {
                StoreLastMessage = ex.Message;
                return false;
            }
            StoreLastMessage = "";
            // Clearing the attempt time lets a later call for the same account reach the server
            // without waiting out the throttle.
            _storeLastAttemptUtc = DateTime.MinValue;
            return true;
        }

        /// <summary>Direct entitlement check; a valid entitlement lasts until tomorrow.</summary>
        static bool CheckAutodeskDirect(string userId)
        {
            // The earlier message is saved because HttpRequest overwrites StoreLastMessage on
            // failure; restoring it keeps the activation server's error as the one shown.
            string prevMsg = StoreLastMessage;
            string resp = HttpRequest("GET",
                AutodeskEntitlementUrl + "?userid=" + Uri.EscapeDataString(userId) + "&appid=" + StoreAppId,
                null);
            if (resp == null || !JsonBool(resp, "IsValid"))
            {
                StoreLastMessage = prevMsg;
                return false;
            }
            // This path has no VerificationResult, so LastResult is cleared and StoreSessionOk
            // alone keeps later checks passing. EXP is set to tomorrow for display only.
            StoreSessionOk = true;
            LastResult = null;
            UserName = "Autodesk App Store";
            EXP = DateTime.Today.AddDays(1);
            Licstype = "Autodesk Store";
            StoreLastMessage = "";
            return true;
        }

        /// <summary>POSTs the store userId; returns the JSON body or null when the server is unreachable.</summary>
        static string PostStoreActivation(string userId)
        {
            // The body is built by hand with JsonQuote escaping every value. The hardware id is
            // empty when the native call fails, and the version is empty when the assembly has
            // none.
            string body = "{"
                + "\"appCode\":" + JsonQuote(Defs.ShortCut) + ","
                + "\"storeAppId\":" + JsonQuote(StoreAppId) + ","
                + "\"adskUserId\":" + JsonQuote(userId) + ","
                + "\"hardwareId\":" + JsonQuote(SafeHardwareId()) + ","
                + "\"machineName\":" + JsonQuote(Environment.MachineName) + ","
                + "\"pluginVersion\":" + JsonQuote(typeof(Lics).Assembly.GetName().Version?.ToString() ?? "")
                + "}";
            return HttpRequest("POST", StoreActivateUrl, body);
        }

        /// <summary>HTTP GET/POST. Returns body text (also for error responses that carry JSON), null when unreachable.</summary>
        static string HttpRequest(string method, string url, string jsonBody)
        {
            try
            {
                // OR-ing adds TLS 1.2 to the process-wide protocol set without removing protocols
                // already enabled.
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                req.Accept = "application/json";
                // The connect/response timeout and the stream read/write timeout both use the same
                // eight seconds.
                req.Timeout = StoreTimeoutMs;
                req.ReadWriteTimeout = StoreTimeoutMs;
                if (jsonBody != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(jsonBody);
                    req.ContentType = "application/json; charset=utf-8";
                    req.ContentLength = data.Length;
                    using (var st = req.GetRequestStream())
                    {
                        st.Write(data, 0, data.Length);
                    }
                }
                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    return ReadBody(resp);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errResp)
            {
                // Reached for HTTP error statuses. A body starting with a brace is handed back so
                // callers can read the server's error fields. Otherwise, for example for a 404
                // page, the message becomes "HTTP 404 " plus the url and the result is null.
                using (errResp)
                {
                    string body = ReadBody(errResp);
                    if (!string.IsNullOrEmpty(body) && body.TrimStart().StartsWith("{"))
                    {
                        return body;
                    }
                    StoreLastMessage = "HTTP " + (int)errResp.StatusCode + " " + url;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a name lookup error or a timeout, counts as
                // unreachable.
                StoreLastMessage = Defs.T("Không kết nối được máy chủ bản quyền: ", "Cannot reach license server: ") + ex.Message;
                return null;
            }
        }

        static string ReadBody(HttpWebResponse resp)
        {
            // The body is always decoded as UTF-8, whatever charset the response declares.
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        static string SafeHardwareId()
        {
            try
            {
                // An empty id is sent when the native call throws, rather than failing the whole
                // request.
                return MiveliaLicenseProxy.GetHardwareId() ?? "";
            }
            catch
            {
                return "";
            }
        }

        // JSON helpers (no external JSON library dependency)

        static string JsonQuote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        static bool JsonBool(string json, string key)
        {
            // Matches the key anywhere in the text, nested objects included, when it is followed
            // by a bare true. Case is ignored, so True also matches, while a quoted "true" or a
            // missing key gives false.
            return Regex.IsMatch(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*true", RegexOptions.IgnoreCase);
        }

        static string JsonString(string json, string key)
        {
            // Captures the first string value for the key, allowing escaped quotes inside it; a
            // missing key or a non-string value returns an empty string.
            var m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                return "";
            }
            try
            {
                // Escape sequences are turned into characters with Regex.Unescape; if that throws,
                // the raw captured text is returned.
                return Regex.Unescape(m.Groups[1].Value);
            }
            catch
            {
                return m.Groups[1].Value;
            }
        }
    }
}
