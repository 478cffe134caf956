/*
 * Record holding an uploaded file's name, URL and id, compared by value.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadedFileModel : IEquatable<UploadedFileModel>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
