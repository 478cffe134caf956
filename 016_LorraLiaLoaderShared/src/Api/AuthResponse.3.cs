using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    [UsedImplicitly]
    public sealed record AuthResponse
    {
        /// <summary>
        /// Lets the launcher compare its own version with the server's.
        /// </summary>
        public Version ServerVersion { get; set; }
        
        public string License { get; set; }
        
        public string Token { get; set; }
        
        /// <summary>
        /// Maps each assembly name to its key.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
