/*
 * Wraps a single string identifier for API calls. ToString prints its property through
 * DumpToTextRaw.
 */
using TordaLor.Scaffolding;

#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

#nullable enable

namespace LorraLia.Loader.Shared.Api
{
    public sealed record IdContainer
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return this.DumpToTextRaw();
        }
    }
}
