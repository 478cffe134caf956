/*
 * Builds ids from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character random shortid made of letters, digits and underscore. Both Next overloads always
 * include the timestamp.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions ShortIdConfiguration = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // This is a static library setting, so every construction resets the alphabet for all
            // generators in the process.
            ShortId.SetCharacters("_0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
        }

        public string Next()
        {
            return NextTimestamped(true);
        }

        public string NextTimestamped(bool prependDateNowInUtc)
        {
            // The format gives year, month and day, then hour, minute and second, then
            // milliseconds, joined by underscores and ending with one, before the random part.
            return (prependDateNowInUtc ? $"{clock.UtcNow:yyyyMMdd_HHmmss_fff_}" : "") + GenerateUniqueShortId();
        }

        public string Next(string prefix)
        {
            return $"{prefix}" + Next();
        }

        private static string GenerateUniqueShortId()
        {
            return ShortId.Generate(ShortIdConfiguration);
        }
    }
}
