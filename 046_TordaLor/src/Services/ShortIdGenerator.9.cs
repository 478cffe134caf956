/*
 * Produces 12-character lowercase alphanumeric identifiers from the shortid library, optionally
 * prefixed with the clock's UTC time formatted to milliseconds and ending in an underscore.
 */
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // Sets the static library's alphabet on each construction, so it affects every shortid
            // caller in the process.
            shortid.ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz0123456789");
        }
        
        public string Next()
        {
            return NextWithTimestamp(true);
        }
        
        public string NextWithTimestamp(bool withTimestamp)
        {
            var prefix = withTimestamp ? $"{clock.UtcNow:yyyyMMdd_HHmmss.fff_}" : "";
            var identifier = NextActual();
            return prefix + identifier;
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string NextActual()
        {
            return shortid.ShortId.Generate(Options);
        }
    }
}
