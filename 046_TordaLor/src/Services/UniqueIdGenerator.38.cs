/*
 * Builds identifiers by joining an optional UTC timestamp from the injected clock with a
 * 12-character random short id drawn from lowercase letters and digits.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12,
        };

        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // ShortId's alphabet is static, so each construction resets it for every caller in the
            // process.
            ShortId.SetCharacters(@"0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return BuildId(true);
        }
        
        public string BuildId(bool appendUtcTimestamp)
        {
            // The timestamp is 16 characters (yyMMdd, underscore, HHmmssfff) and is followed
            // directly by the 12-character id, giving 28 characters in total before any prefix.
            return (appendUtcTimestamp ? $"{clock.UtcNow:yyMMdd_HHmmssfff}" : "") + GenerateShortId();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
