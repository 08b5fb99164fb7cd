namespace MIVELIA.Updater
{
    /// <summary>Một dòng trong cửa sổ cập nhật.</summary>
    public sealed class AvailableUpdate
    {
        /// <summary>
        /// One row of the update window, pairing the installed plugin with the newest manifest
        /// entry.
        /// </summary>
        public string AppCode;
        public string DisplayName;     // tên đẹp
        public string CurrentVersion;  // bản đang cài
        public string BundleDir;       // thư mục .bundle đang nạp
        public UpdateEntry Latest;
        public bool Mandatory;         // bắt buộc cập nhật (quá minVersion)

        /// <summary>
        /// Prefers the info page and falls back to the download URL, so this can still be null.
        /// </summary>
        public string OpenUrl => !string.IsNullOrEmpty(Latest.PageUrl) ? Latest.PageUrl : Latest.Url;
        /// <summary>
        /// Auto-install needs a file to download, a hash to check it against, and a loaded bundle
        /// to replace.
        /// </summary>
        public bool CanAutoInstall => !string.IsNullOrEmpty(Latest.Url)
                                      && !string.IsNullOrEmpty(Latest.Sha256)
                                      && !string.IsNullOrEmpty(BundleDir);
    }
}
