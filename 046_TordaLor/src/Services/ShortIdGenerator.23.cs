/*
 * Builds unique IDs from an optional six-digit UTC time-of-day stamp taken from the injected
 * clock, followed by a 12-character random ShortId without special characters.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options =
            new GenerationOptions {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is static, so each construction resets the character set for every
            // ShortId caller in the process.
            ShortId.SetCharacters(
                "0123456789abcdef"
                + "â˜»");
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool isTimeBased)
        {
            // At 14:03:09 UTC the stamp is "140309", giving an 18-character ID; with isTimeBased
            // false only the 12 random characters remain.
            var timeId = isTimeBased ? $"{clock.UtcNow:HHmmss}" : "";
            return timeId + GenerateShortId();
        }

        public string Next(string prefix)
        {
            // The prefix goes before the time stamp.
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
