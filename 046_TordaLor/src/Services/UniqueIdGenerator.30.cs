/*
 * Builds IDs from a 12-character random key of lowercase letters and digits, optionally preceded
 * by the current UTC time from the injected clock and by a caller prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // This sets the alphabet globally for the shortid library, again on every
            // construction.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool includeTime)
        {
            // The timestamp is 19 characters, with year through second separated by dashes and no
            // separator before the key, so a full ID is 31 characters.
            var time = includeTime == false
                ? ""
                : $"{clock.UtcNow:yyyy-MM-dd-HH-mm-ss}";
            return time + CreateShortKey();
        }

        public string Next(string prefix)
        {
            // The result is prefix, then timestamp, then key.
            return prefix + Next();
        }
        
        private static string CreateShortKey()
        {
            return ShortId.Generate(Options);
        }
    }
}
