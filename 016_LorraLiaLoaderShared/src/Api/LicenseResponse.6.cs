namespace LorraLia.Loader.Shared.Api
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Maps an assembly name to its key text; may be null if the server omits it.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
