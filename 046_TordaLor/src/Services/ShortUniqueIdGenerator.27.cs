/*
 * Produces 12-character ids of letters and digits from the shortid library. By default each id is
 * prefixed with the injected clock's UTC time, formatted by a fixed pattern, and an optional
 * caller-supplied prefix can go before that.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions GenerationSpecs = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // Resets the library's static generator state each time an instance is built.
            ShortId.Reset();
        }

        public string Next() => NextWithOptionalTimestamp(true);

        public string NextWithOptionalTimestamp(bool withDate)
        {
            return (withDate ? $"{clock.UtcNow:ddmMMyyyy-HH:mm:ss.fffffff}" : "") + generate();
        }

        public string Next(string prefix) => prefix + Next();

        private static string generate()
        {
            return ShortId.Generate(GenerationSpecs);
        }
    }
}
