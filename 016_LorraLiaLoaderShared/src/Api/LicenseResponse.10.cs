/*
 * Holds a server reply with its version, license text, token and a map of assembly keys by name;
 * ToString shows the version, license and token but leaves the key map out.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }
        
        public string Token { get; set; }
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
            
        public override string ToString()
        {
            return new
            {
                ServerVersion,
                License,
                Token
            }.ToString();
        }
    }
}
