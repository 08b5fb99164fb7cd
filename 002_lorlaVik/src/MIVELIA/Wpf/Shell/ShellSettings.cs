using System;
using Microsoft.Win32;

namespace MIVELIA.Wpf.Shell
{
    /// <summary>
    /// Tuỳ chọn dùng chung của shell. Lưu tại HKCU để không xin quyền admin.
    /// </summary>
    public static class ShellSettings
    {
        public const string DefaultRegistryPath = @"Software\MIVELIA\Shell";

        static Func<string, string, string> _get = RegistryGet;
        static Action<string, string> _set = RegistrySet;

        /// <summary>
        /// Nơi đặt tuỳ chọn. Mặc định Registry; truyền null thì quay về Registry.
        /// </summary>
        public static void Use(Func<string, string, string> get, Action<string, string> set)
        {
            // Passing null for either delegate puts that side back on the registry.
            _get = get ?? RegistryGet;
            _set = set ?? RegistrySet;
        }

        public static string Get(string key, string fallback)
        {
            // A failing or null-returning source yields the fallback, so callers never see an
            // exception.
            try { return _get(key, fallback) ?? fallback; } catch { return fallback; }
        }
        public static void Set(string key, string value)
        {
            // Write failures are dropped; the choice then lasts only for this session.
            try { _set(key, value); } catch { }
        }

        static string RegistryGet(string key, string fallback)
        {
            using (var k = Registry.CurrentUser.OpenSubKey(DefaultRegistryPath))
                return (k == null ? null : k.GetValue(key) as string) ?? fallback;
        }
        static void RegistrySet(string key, string value)
        {
            using (var k = Registry.CurrentUser.CreateSubKey(DefaultRegistryPath))
                if (k != null) k.SetValue(key, value ?? "");
        }
    }
}
