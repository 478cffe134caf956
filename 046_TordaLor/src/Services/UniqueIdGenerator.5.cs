/*
 * Builds IDs from an optional UTC timestamp read from the injected clock, followed by a
 * 12-character random ShortId.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private readonly IClock clock;
        private static readonly GenerationOptions defaultGenerationOptions = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is static, so this alphabet applies to every ShortId call in the
            // process.
            ShortId.SetCharacters("0123456789abcdef");
        }

        public string Next()
        {
            return NextTimestamped(withDate: true);
        }

        public string NextTimestamped(bool withDate)
        {
            // With withDate true the result is 15 timestamp characters then 12 generated ones, 27
            // in all; with false it is only the 12.
            return $"{(!withDate ? "" : $"{clock.UtcNow:yyyyMMdd-HHmmss}")}{Generate()}";
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string Generate()
        {
            return ShortId.Generate(defaultGenerationOptions);
        }
    }
}
