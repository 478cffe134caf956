/*
 * A mutable record with four settable properties: a server version, a license string, a token, and
 * a string-to-string map keyed by name.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record ActivationResponse
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
