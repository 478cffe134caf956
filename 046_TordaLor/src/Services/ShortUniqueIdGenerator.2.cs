/*
 * Builds short random ids with the shortid library, by default prefixed with the injected clock's
 * UTC time as HHmmss, so 14:05:09 gives "140509" followed by 12 random letters and digits.
 */
using shortid;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly shortid.Configuration.GenerationOptions GenerationOptions = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12,
        };
        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is a static library call, so each construction replaces the alphabet
            // for every ShortId use in the process.
            ShortId.SetCharacters("123456789ABCDEFGHIJKMLNPQRSTWXYabcdefghijkmnpqrstwxy");
        }

        public string Next()
        {
            return Next(true);
        }

        public string Next(bool includeTime)
        {
            var timeFragment = !includeTime ? "" : $"{clock.UtcNow:HHmmss}";
            return timeFragment + NextShortId();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string NextShortId()
        {
            return ShortId.Generate(GenerationOptions);
        }
    }
}
