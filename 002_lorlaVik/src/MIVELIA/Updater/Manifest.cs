/*
 * Plain data records for manifest entries: one per plugin release, plus one for the updater
 * executable.
 */
namespace MIVELIA.Updater
{
    public sealed class UpdateEntry
    {
        public string AppCode, Version, MinVersion, Url, PageUrl, Sha256, Notes, PublishedAt, BundleFolder;
        public long Size;
    }

    public sealed class UpdaterTool
    {
        public string Version, Url, Sha256;
        public long Size;
    }
}
