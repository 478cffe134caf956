/*
 * Holds an authentication reply: a server version, license and token strings, and a string key for
 * each assembly name.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record AuthenticationResponse
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
