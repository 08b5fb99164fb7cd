// Stand-in for the MIVELIA licence client (MIVELIA.License.Client.ManagedWrapper): every check,
// activation, login and registration is refused; only the hardware id is real.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MIVELIA.License.Client.ManagedWrapper
{
    public static class MiveliaLicenseProxy
    {
        const string Refused = "No licence: the licence stand-in refuses every check";

        /// <summary>The app the client was initialised for; the account logout ends it.</summary>
        static string session;

        public static void Initialize(string appCode) { session = appCode; }

        public static void AccountLogout(string appCode) { if (session == appCode) session = null; }

        public static VerificationResult VerifyUnified(string appCode)
        {
            return new VerificationResult(Refused);
        }

        public static VerificationResult ActivateOfflineFile(string path)
        {
            return new VerificationResult(Refused);
        }

        public static VerificationResult ActivateOfflineKey(string key)
        {
            return new VerificationResult(Refused);
        }

        public static LoginResult Login(string account)
        {
            return new LoginResult(Refused);
        }

        public static RegistrationResult Register(string fullName, string phone, string email,
            string source, string product, string package, string referrer)
        {
            return new RegistrationResult("Registration is not available: the licence stand-in refuses it");
        }

        /// <summary>An id of this machine: the first 16 hex digits of the SHA-256 of its name.</summary>
        public static string GetHardwareId()
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }
    }

    public class VerificationResult
    {
        internal VerificationResult(string message) { Message = message; }

        public bool IsValid { get; }
        public string Message { get; }
        public string CustomerName { get; }
        public string LicenseKey { get; }
        public DateTime? ExpiresAtUtc { get; }
        public string LicenseType { get; } = "None";
        public string LicenseMode { get; } = "None";
    }

    public class LoginResult
    {
        internal LoginResult(string message) { Message = message; }

        public bool IsValid { get; }
        public string Message { get; }
    }

    public class RegistrationResult
    {
        internal RegistrationResult(string message) { Message = message; }

        public bool Success { get; }
        public string Message { get; }
        public DateTime? ExpiresAtUtc { get; }
        public string RequestId { get; }
        public string QrPaymentUrl { get; }
    }
}
