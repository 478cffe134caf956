/*
 * Produces short random identifiers, optionally preceded by the current UTC date and a caller
 * prefix. The shortid library runs with fixed options of 12 characters, digits allowed and no
 * special characters. Each new instance resets the library's global alphabet.
 */
using shortid;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly shortid.Configuration.GenerationOptions Options;

        private readonly IClock clock;

        static ShortUniqueIdGenerator()
        {
            Options = new shortid.Configuration.GenerationOptions()
            {
                UseSpecialCharacters = false,
                UseNumbers = true,
                Length = 12,
            };
        }

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            ShortId.SetCharacters(StringResolver.GetString(23014));
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool includeTimestamp)
        {
            // The date part is eight digits, so a timestamped id is 20 characters and an
            // untimestamped one is 12.
            string str = includeTimestamp ? $"{clock.UtcNow:yyyyMMdd}" : "";
            return str + Generate();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string Generate()
        {
            return ShortId.Generate(Options);
        }
    }
}
