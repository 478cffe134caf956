/*
 * Builds unique string IDs from a 12-character shortid made of letters and digits only. By default
 * the ID is preceded by the clock's current UTC time formatted as yyMMddHHmmssFFF.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions fileNameIdParameters = new GenerationOptions()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock clock;

        public TimestampedIdGenerator(IClock clock)
        {
            this.clock = clock;
            // ShortId.Reset is a static call, so each new generator resets state that is shared
            // across shortid.
            ShortId.Reset();
        }

        public string Next()
        {
            return GenerateId(true);
        }

        public string GenerateId(bool includeTimestamp)
        {
            var prefix = !includeTimestamp ? string.Empty : $"{clock.UtcNow:yyMMddHHmmssFFF}";
            return prefix + Generate();
        }

        public string Next(string prefix)
        {
            // The caller's prefix goes in front of the timestamp, giving prefix, then time, then
            // the random part.
            return prefix + Next();
        }

        private static string Generate()
        {
            return ShortId.Generate(fileNameIdParameters);
        }
    }
}
