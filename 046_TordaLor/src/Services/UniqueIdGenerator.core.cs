/*
 * Builds string IDs from a 12-character shortid part drawn from lowercase letters and digits,
 * optionally preceded by the clock's UTC time as yyyyMMddHHmmss. Next() includes the timestamp,
 * giving 14 digits plus 12 characters; the prefixed overload puts the caller's prefix in front.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;
namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new()
        {
            UseNumbers = true,
            UseSpecialCharacters = false,
            Length = 12
        };

        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // ShortId is static, so each construction resets the alphabet for every user of the
            // library in the process.
            ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz1234567890");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool includeTimestamp)
        {
            var timestamp = includeTimestamp ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
            return timestamp + GenerateNext();
        }

        private static string GenerateNext()
        {
            return ShortId.Generate(Options);
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }
    }
}
