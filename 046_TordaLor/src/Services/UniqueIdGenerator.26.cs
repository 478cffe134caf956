/*
 * Builds identifiers from a 12-character random ShortId over a fixed alphabet, prefixed by default
 * with the clock's current UTC time.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters changes the library's shared alphabet, so it affects every
            // ShortId.Generate call and not only this instance.
            ShortId.SetCharacters(@"0123456789abcdefghilmnopqrstuvzABCDEFGHILMNOPQRSTUVZ");
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool useDateTimeInName)
        {
            // The format yields 16 characters (an 8-digit date, a hyphen, a 6-digit time and a
            // hyphen), so a timestamped id is 28 characters long.
            var dtPart = useDateTimeInName ? $"{clock.UtcNow:ddMMyyyy-HHmmss-}" : "";
            return dtPart  + Generate();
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
