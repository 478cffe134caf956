/*
 * Builds string ids with the shortid library: twelve characters from digits and lowercase letters.
 * Next() puts the injected clock's UTC date as yyyyMMdd in front, and Next(prefix) adds the prefix
 * before that.
 */
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;
namespace TordaLor.Services
{
    [UsedImplicitly]
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new GenerationOptions {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is a static call, so this alphabet applies to every ShortId.Generate
            // in the process, not only this instance.
            ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool prependWithTimestamp)
        {
            // With the timestamp the result is an eight-digit date plus 12 generated characters,
            // 20 characters in total.
            return (prependWithTimestamp ? $"{clock.UtcNow:yyyyMMdd}" : "") + GenerateShortId();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
