/*
 * Holds a username and password hash for a credentials call. ToString dumps a copy with the hash
 * replaced by asterisks, so the real hash never reaches the text.
 */
using TordaLor.Scaffolding;

#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

#nullable enable

namespace LorraLia.Loader.Shared.Api
{
    public sealed record CredentialsRequest
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return (this with { PasswordHash = "***" }).DumpToTextRaw();
        }
    }
}
