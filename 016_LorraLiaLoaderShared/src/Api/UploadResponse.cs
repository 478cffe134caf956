/*
 * Serializable record holding an uploaded file's name, its URL and its id.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    [Serializable]
    public sealed record UploadResponse
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }
    }
}
