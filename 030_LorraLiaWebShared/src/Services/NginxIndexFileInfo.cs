/*
 * Download entry with required full and portable URIs plus version, timestamp and size. FileName
 * follows Version: 1.2.3 gives LorraLia-v1.2.3.zip, and a null version gives LorraLia.zip.
 */
using ByteSizeLib;

namespace LorraLia.Web.Shared.Services
{
    public sealed record NginxIndexFileInfo
    {
        public required Uri DownloadUri { get; init; }
        public required Uri DownloadPortableUri { get; init; }
        public Version Version { get; init; }
        public DateTimeOffset Timestamp { get; init; }
        public ByteSize FileSize { get; init; }
        public string FileName => Version is not null ? $"LorraLia-v{Version}.zip" : $"LorraLia.zip";
    }
}
