/*
 * Carries an uploaded file's name, URL and identifier as three settable strings, each null until
 * assigned.
 */
#pragma warning disable 1584,1711,1572,1581,1580
#pragma warning disable 1591

namespace LorraLia.Loader.Shared.Api {
    public sealed class UploadedFile {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
