/*
 * Holds the server's login reply: its version, a license string, a token, and a map from assembly
 * name to a key string. ToString dumps every property as text.
 */
using System;
using System.Collections.Generic;
using TordaLor.Scaffolding;

#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

#nullable enable

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginResponse
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return this.DumpToTextRaw();
        }
    }
}
