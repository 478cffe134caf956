/*
 * Record holding an uploaded file's name, its Url and an Id, with instances compared by value.
 */
using System.Security.Cryptography;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LicenseFileUploadResponse
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }
    }
}
