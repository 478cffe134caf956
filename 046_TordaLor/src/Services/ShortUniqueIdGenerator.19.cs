/*
 * Produces short random ids from the shortid library using a fixed 12-character letters-and-digits
 * option set, lowercased. By default, six UTC date digits from the injected clock come first, and
 * an optional prefix can be put in front of the whole id.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Flags = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12,
        };

        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // Sets the alphabet globally for ShortId to letters and digits; ids are lowercased when generated.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
        }

        public string Next() => NextWithOptionalTimestamp(true);

        public string NextWithOptionalTimestamp(bool isTimestampIncluded)
        {
            // With the timestamp, the result is six date digits plus twelve id characters, 18 in
            // all; without it, only the twelve.
            return $"{(isTimestampIncluded ? $"{clock.UtcNow:yyMMdd}" : "")}{NextInternal()}";
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string NextInternal()
        {
            // Lowercasing folds the upper and lower letters of the configured alphabet together,
            // so ids use at most 36 distinct characters.
            return ShortId.Generate(Flags).ToLowerInvariant();
        }
    }
}
