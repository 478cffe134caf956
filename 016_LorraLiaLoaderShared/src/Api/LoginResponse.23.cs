/*
 * Carries the login reply: server version, license text, a token and a map from assembly name to
 * key. Every member stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Response structure capturing host's server reply
    /// </summary>
    public sealed record LoginResponse
    {
        public Version ServerVersion { get; set; } = default!;
        public string License { get; set; } = default!;
        public string Token { get; set; } = default!;
        public IDictionary<string, string> AssemblyKeyByName { get; set; } = default!;
    }
}
