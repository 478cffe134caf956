/*
 * Builds random ids with the shortid library, prefixed by default with the clock's current UTC
 * date as yyMMdd, plus an optional caller prefix.
 */
using JetBrains.Annotations;
using shortid;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is static, so every construction resets the alphabet for all ShortId
            // users.
            ShortId.SetCharacters("qwerty123456890");
        }

        public string Next()
        {
            return BuildId(true);
        }

        public string BuildId(bool withDateTime)
        {
            var dtPrefix = withDateTime ? $"{clock.UtcNow:yyMMdd}" : "";
            return $"{dtPrefix}{GenerateShort()}";
        }

        public string Next([NotNull] string prefix)
        {
            return $"{prefix}{Next()}";
        }

        private static string GenerateShort()
        {
            return ShortId.Generate(Options);
        }

        private static readonly shortid.Configuration.GenerationOptions Options = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
    }
}
