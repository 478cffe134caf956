/*
 * Builds short lowercase identifiers from the shortid library, optionally led by a year-month
 * stamp taken from the injected clock.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private readonly IClock _clock;
        private static readonly GenerationOptions baseOptions = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

        public UniqueIdGenerator(IClock clock)
        {
            _clock = clock;
            // SetCharacters is static, so every construction resets the shared alphabet for all
            // ShortId callers.
            ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool includeTimestamp)
        {
            // The "yyMM" format adds four digits: two-digit year, then two-digit month.
            var timePrefix = !includeTimestamp ? "" : $"{_clock.UtcNow:yyMM}";
            return $"{timePrefix}{GenerateId()}";
        }

        public string Next(string prefix)
        {
            // The result is the prefix, then the four-digit stamp, then the generated id.
            return $"{prefix}{Next()}";
        }

        private static string GenerateId()
        {
            return ShortId.Generate(baseOptions);
        }
    }
}
