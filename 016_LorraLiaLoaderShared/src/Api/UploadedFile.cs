/*
 * Describes an uploaded file by name, URL and id, and two instances are equal when all three
 * values match.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
