/*
 * Record pairing a user name with code content, compared by value.
 */
using System.Security.Cryptography;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record BetaAccessCode
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }
    }
}
