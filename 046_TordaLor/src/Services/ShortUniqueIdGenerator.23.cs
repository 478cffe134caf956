/*
 * Builds short random identifiers of 12 letters and digits with the shortid library, prefixed by
 * default with the clock's UTC time.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new() {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // The character set is global to ShortId, so every construction resets it for all
            // callers.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
        }

        public string Next()
        {
            return BuildId(true);
        }

        public string BuildId(bool includeTimestamp)
        {
            // The stamp uses the format yyyyMMdd_HHmmss_fffffff and is joined to the random part
            // with no separator.
            var prefix = includeTimestamp ? $"{clock.UtcNow:yyyyMMdd_HHmmss_fffffff}" : string.Empty;
            return prefix + Generate();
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
