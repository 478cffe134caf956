/*
 * Builds identifiers from an optional UTC timestamp, formatted with a looked-up pattern, followed
 * by a 12-character shortid string made of letters and numbers only.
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
            Length = 12
        };
        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is static in shortid, so each new generator resets the alphabet for
            // every ShortId caller in the process.
            ShortId.SetCharacters(StringLookup.GetString(47596));
        }

        public string Next()
        {
            return this.NextWithOptionalTimestamp(addTimestampHeader: true);
        }

        public string NextWithOptionalTimestamp(bool addTimestampHeader)
        {
            return ((!addTimestampHeader ? "" : this.clock.UtcNow.ToString(StringLookup.GetString(47665))) + GenerateShortId());
        }

        public string Next(string prefix)
        {
            // Example: Next("job-") gives "job-", then the timestamp, then 12 generated
            // characters.
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
