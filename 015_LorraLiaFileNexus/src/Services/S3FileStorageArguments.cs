/*
 * Value-equal record holding an access key and secret key, both settable after construction.
 */
using Hangfire;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.FileNexus.Services
{
    public sealed record S3FileStorageArguments
    {
        public string AccessKey { get; set; }

        public string SecretKey { get; set; }
    }
}
