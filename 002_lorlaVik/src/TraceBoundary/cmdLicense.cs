/*
 * Registers three editor commands that share license state through Lics. TBTPREGISTER shows and
 * copies the hardware id, prompts for name, phone, optional email and package, sends them to
 * MiveliaLicenseProxy.Register and reports the outcome. TBTPACTIVATE takes one input and sends it
 * to file, offline-key or login activation, depending on its form. TBTPLICS prints the hardware id
 * and the current status. Each command calls Lics.Reset, and TBTPACTIVATE and TBTPLICS run a Lics
 * check after the reset and before reading UserName, Licstype or EXP. Every message goes through
 * T, so both language variants are built before one is chosen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using MIVELIA.License.Client.ManagedWrapper;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace TraceBoundary
{
    public class cmdLicense
    {
        /// <summary>
        /// Both variants are formatted by the caller before Defs.T picks one, so string.Format
        /// arguments are evaluated for both languages every time.
        /// </summary>
        private static string T(string vi, string en)
        {
            return Defs.T(vi, en);
        }

        [CommandMethod("TBTPREGISTER")]
        public void cmd_Register()
        {
            // Requires an open document: a null MdiActiveDocument throws here before any prompt
            // runs.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Hiện HWID NGAY ĐẦU TIÊN — trước mọi thao tác nhập liệu hay mạng,
            // để người dùng luôn thấy/đọc được mã máy của họ kể cả khi không đăng ký được.
            string hwid = MiveliaLicenseProxy.GetHardwareId();
            // Clipboard failures are swallowed so the hardware id is still printed. A null id is
            // copied as an empty string.
            try { Clipboard.SetText(hwid ?? ""); } catch { }

            ed.WriteMessage(T("\n=== ĐĂNG KÝ BẢN QUYỀN TBTP ===",
                              "\n=== TBTP LICENSE REGISTRATION ==="));
            ed.WriteMessage(T("\nMã phần cứng (HWID): " + hwid + " (đã sao chép vào Clipboard)",
                              "\nHardware ID (HWID): " + hwid + " (copied to the Clipboard)"));

            // Only the name prompt allows spaces. For the phone and email prompts a space ends the
            // input.
            string fullName = Ask(ed, T("\nNhập Họ và Tên: ", "\nFull name: "), true);
            // Ask returns null for a cancelled, empty or whitespace-only answer, so this returns
            // before any network call.
            if (string.IsNullOrEmpty(fullName))
            {
                ed.WriteMessage(T("\nĐã hủy đăng ký.\n", "\nRegistration cancelled.\n"));
                return;
            }

            string phone = Ask(ed, T("\nNhập Số điện thoại / Zalo: ",
                                     "\nPhone / WhatsApp / Zalo: "), false);
            if (string.IsNullOrEmpty(phone))
            {
                ed.WriteMessage(T("\nĐã hủy đăng ký.\n", "\nRegistration cancelled.\n"));
                return;
            }

            // A skipped or blank email becomes "", so Register never receives null for it.
            string email = Ask(ed, T("\nNhập Email (Enter để bỏ qua): ",
                                     "\nEmail (Enter to skip): "), false) ?? "";

            // Chọn gói đăng ký.
            PromptKeywordOptions pko = new PromptKeywordOptions(
                T("\nChọn gói đăng ký [Trial/1Month/1Year/Lifetime]: ",
                  "\nPackage [Trial/1Month/1Year/Lifetime]: "));
            foreach (string kw in new[] { "Trial", "1Month", "1Year", "Lifetime" })
                pko.Keywords.Add(kw);
            // Pressing Enter at the prompt yields the default Trial.
            pko.Keywords.Default = "Trial";
            PromptResult pkw = ed.GetKeywords(pko);
            // Any non-OK status, Escape included, falls back to Trial instead of cancelling the
            // command.
            string package = pkw.Status == PromptStatus.OK ? pkw.StringResult : "Trial";

            ed.WriteMessage(T("\nĐang gửi thông tin đăng ký tới registry.example...",
                              "\nSending the registration to registry.example..."));

            // The result may be null, and the check below treats null the same as a failed
            // registration.
            RegistrationResult reg = MiveliaLicenseProxy.Register(
                fullName, phone, email,
                "AutoCAD Command",
                "Quick Trace Boundary | Sample Vendor",
                package,
                "HERE");

            if (reg != null && reg.Success)
            {
                // An expiry date means the license is active at once, and the date is shown in
                // local time. Without one, the request waits for review and only its RequestId is
                // shown.
                if (reg.ExpiresAtUtc.HasValue)
                {
                    ed.WriteMessage(T(
                        string.Format("\n[MIVELIA {0}] Đã kích hoạt! Hạn dùng: {1:dd/MM/yyyy}",
                                      "TBTP",
                                      reg.ExpiresAtUtc.Value.ToLocalTime()),
                        string.Format("\n[MIVELIA {0}] Activated! Expires: {1:yyyy-MM-dd}",
                                      "TBTP",
                                      reg.ExpiresAtUtc.Value.ToLocalTime())));
                }
                else
                {
                    ed.WriteMessage(T(
                        string.Format("\n[MIVELIA {0}] Đã gửi yêu cầu đăng ký #{1}. Admin sẽ duyệt và gửi mã qua Zalo: +84 555.01.02.03.",
                                      "TBTP", reg.RequestId),
                        string.Format("\n[MIVELIA {0}] Registration request #{1} sent. The activation key will be sent after review (contact: support@vendor.example).",
                                      "TBTP", reg.RequestId)));

                    // The payment link is printed before launching, and launch errors are ignored,
                    // so the link stays visible even if opening it fails.
                    if (!string.IsNullOrEmpty(reg.QrPaymentUrl))
                    {
                        ed.WriteMessage(T(
                            "\n[MIVELIA TBTP] Thanh toán: " + reg.QrPaymentUrl,
                            "\n[MIVELIA TBTP] Payment: " + reg.QrPaymentUrl));
                        try { Process.Start(new ProcessStartInfo(reg.QrPaymentUrl) { UseShellExecute = true }); }
                        catch { }
                    }
                }
            }
            else
            {
                // When reg is null, the message falls back to a cannot-reach-server text.
                ed.WriteMessage(T(
                    "\n[MIVELIA TBTP] Đăng ký chưa thành công: " + (reg?.Message ?? "Không thể kết nối máy chủ"),
                    "\n[MIVELIA TBTP] Registration failed: " + (reg?.Message ?? "Cannot reach the server")));
                ed.WriteMessage(T(
                    "\n[MIVELIA] Gửi HWID cho Admin qua Zalo: +84 555.01.02.03 để nhận mã kích hoạt, rồi gõ TBTPACTIVATE.",
                    "\n[MIVELIA] Send your HWID to support@vendor.example to receive an activation key, then type TBTPACTIVATE."));
            }
            ed.WriteMessage("\n");
            // Runs after success and after failure. Only the two early cancel returns skip it.
            Lics.Reset();
        }

        /// <summary>
        /// Returns the trimmed answer, or null when the prompt is not OK or the text is blank. For
        /// example, "  abc  " becomes "abc" and "   " becomes null.
        /// </summary>
        private static string Ask(Editor ed, string message, bool allowSpaces)
        {
            PromptStringOptions pso = new PromptStringOptions(message);
            pso.AllowSpaces = allowSpaces;
            PromptResult pr = ed.GetString(pso);
            if (pr.Status != PromptStatus.OK || string.IsNullOrWhiteSpace(pr.StringResult))
                return null;
            return pr.StringResult.Trim();
        }

        //--------------------------------------------------
        [CommandMethod("TBTPACTIVATE")]
        public void cmd_Activate()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Nhận mã offline, tệp .ajslic hoặc tài khoản.
            PromptStringOptions pso = new PromptStringOptions(
                T("\nNhập mã kích hoạt (MIVELIA1-OFF-... / License Key) hoặc đường dẫn tệp .ajslic: ",
                  "\nActivation key (MIVELIA1-OFF-... / License Key) or path of a .ajslic file: "));
            pso.AllowSpaces = true;
            PromptResult pr = ed.GetString(pso);
            if (pr.Status != PromptStatus.OK || string.IsNullOrWhiteSpace(pr.StringResult))
                return;
            // Trims whitespace, then the surrounding double quotes, so a quoted pasted path such
            // as "\"a.ajslic\"" becomes a.ajslic.
            string input = pr.StringResult.Trim().Trim('"');

            VerificationResult result;
            // The order of the checks decides the route. A .ajslic name is used as a file only if
            // it exists; otherwise it falls through to the offline-key test and then to Login.
            if (input.EndsWith(".ajslic", StringComparison.OrdinalIgnoreCase) && File.Exists(input))
            {
                result = MiveliaLicenseProxy.ActivateOfflineFile(input);
            }
            else if (input.StartsWith("MIVELIA1-OFF-", StringComparison.OrdinalIgnoreCase) || input.Contains("#"))
            {
                // Chosen when the input has the MIVELIA1-OFF- prefix, ignoring case, or contains
                // any '#'.
                result = MiveliaLicenseProxy.ActivateOfflineKey(input);
            }
            else
            {
                // Any other input is treated as account input. VerifyUnified runs only after a
                // valid login; otherwise result stays null.
                LoginResult login = MiveliaLicenseProxy.Login(input);
                result = (login != null && login.IsValid) ? MiveliaLicenseProxy.VerifyUnified("TBTP") : null;
                if (result == null)
                {
                    ed.WriteMessage("\n[MIVELIA TBTP] " + (login?.Message ?? T("Không thể kết nối máy chủ", "Cannot reach the server")));
                }
            }

            // Success needs both the proxy result's IsValid and a true Lics.CheckAll after the
            // reset. A valid proxy result alone still reports failure.
            Lics.Reset();
            if (result != null && result.IsValid && Lics.CheckAll())
            {
                ed.WriteMessage(T(
                    string.Format("\n[MIVELIA {0}] Kích hoạt thành công! Người dùng: {1}. Hạn dùng: {2:dd/MM/yyyy}\n",
                                  "TBTP", Lics.UserName, Lics.EXP),
                    string.Format("\n[MIVELIA {0}] Activated! User: {1}. Expires: {2:yyyy-MM-dd}\n",
                                  "TBTP", Lics.UserName, Lics.EXP)));
                return;
            }
            // When result is null, the message falls back to an invalid-key text.
            ed.WriteMessage(T(
                "\n[MIVELIA TBTP] Kích hoạt thất bại: " + (result?.Message ?? "Mã không hợp lệ") + "\n",
                "\n[MIVELIA TBTP] Activation failed: " + (result?.Message ?? "Invalid key") + "\n"));
        }

        [CommandMethod("TBTPLICS")]
        public void cmd_LicenseInfo()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The reset comes before CheckOnline. The user, type and expiry are printed whether or
            // not ok is true, and only the status word depends on it.
            Lics.Reset();
            bool ok = Lics.CheckOnline();
            ed.WriteMessage("\n[MIVELIA TBTP] HWID: " + MiveliaLicenseProxy.GetHardwareId());
            ed.WriteMessage(T(
                string.Format("\n[MIVELIA {0}] Trạng thái: {1} | Người dùng: {2} | Loại: {3} | Hạn dùng: {4:dd/MM/yyyy}\n",
                              "TBTP", ok ? "Đã kích hoạt" : "Chưa có bản quyền",
                              Lics.UserName, Lics.Licstype, Lics.EXP),
                string.Format("\n[MIVELIA {0}] Status: {1} | User: {2} | Type: {3} | Expires: {4:yyyy-MM-dd}\n",
                              "TBTP", ok ? "Activated" : "No license",
                              Lics.UserName, Lics.Licstype, Lics.EXP)));
        }
    }
}
