/*
 * Builds string ids from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character random short id of digits and lowercase letters.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions IdOptions = new GenerationOptions {UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // The alphabet is set on the static ShortId, so each construction resets it for every
            // ShortId caller in the process.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool useTimestamp)
        {
            // A timestamped id is 12 time digits plus 12 random characters, 24 in all; passing
            // false yields only the 12 random ones.
            return (useTimestamp ? $"{clock.UtcNow:yyMMddHHmmss}" : "") + GenerateShortId();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return shortid.ShortId.Generate(IdOptions);
        }
    }
}
