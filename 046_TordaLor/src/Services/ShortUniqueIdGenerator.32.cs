/*
 * Builds IDs from shortid using twelve lowercase letters and digits. By default each ID starts
 * with the clock's UTC date written as eight digits (yyyyMMdd), which gives 20 characters in all.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private readonly IClock clock;
        private static readonly GenerationOptions GenerationOptions = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters changes the alphabet that ShortId uses everywhere in the process, and
            // it is set again each time an instance is constructed.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool includeTimePrefix)
        {
            var timestamp = includeTimePrefix ? $"{clock.UtcNow:yyyyMMdd}" : "";
            return $"{timestamp}{GenerateId()}";
        }

        /// <summary>
        /// The caller's prefix goes before the date, so the result is prefix, then date, then the
        /// random part.
        /// </summary>
        public string Next(string prefix)
        {
            return $"{prefix}{Next()}";
        }

        private static string GenerateId()
        {
            return ShortId.Generate(GenerationOptions);
        }
    }
}
