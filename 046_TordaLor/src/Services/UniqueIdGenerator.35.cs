/*
 * Builds identifiers by appending a 12-character ShortId without special characters to an optional
 * UTC timestamp in yyyyMMddHHmmss form, so a dated id is 14 digits followed by 12 characters.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Config = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
        
        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters changes the alphabet on the static ShortId class, so it affects every
            // ShortId.Generate call in the process.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return Next(true);
        }

        public string Next(bool includeDate)
        {
            var timePrefix = includeDate ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
            return $"{timePrefix}{Generate()}";
        }

        public string Next(string prefix)
        {
            return $"{prefix}{Next()}";
        }

        private static string Generate()
        {
            return ShortId.Generate(Config);
        }
    }
}
