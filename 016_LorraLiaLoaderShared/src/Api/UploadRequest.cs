/*
 * Carries a username, the client version and a string payload for an upload call. ToString dumps
 * all three properties as text.
 */
using TordaLor.Scaffolding;

#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

#nullable enable

namespace LorraLia.Loader.Shared.Api
{
    public sealed record UploadRequest
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }
        
        public override string ToString()
        {
            return this.DumpToTextRaw();
        }
    }
}
