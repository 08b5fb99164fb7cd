namespace MIVELIA.TraceBoundary
{
    /// <summary>Chọn ngôn ngữ cho thông báo.</summary>
    public static class TraceText
    {
        /// <summary>true = tiếng Anh, false = tiếng Việt.</summary>
        public static bool English { get; set; }
        /// <summary>
        /// vi comes first, en second; English selects which is returned.
        /// </summary>
        public static string T(string vi, string en) => English ? en : vi;
    }
}
