/*
 * Builds short random identifiers with the shortid library. By default each one has a UTC date
 * prefix taken from the injected clock, and callers can also add their own prefix.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new()
        {
            UseSpecialCharacters = false, UseNumbers = true, Length = 12
        };
        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // The character set is static on ShortId, so every construction resets it for the
            // whole process.
            ShortId.SetCharacters(ResourceStrings.GetString(28270));
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool includeTimestamp)
        {
            // The "yy-MM-dd-" prefix is 9 characters, so the result has 21 characters, or 12
            // without the timestamp.
            return $"{(includeTimestamp ? $"{clock.UtcNow:yy-MM-dd-}" : "")}{ShortId.Generate(Options)}";
        }
        
        public string Next(string prefix)
        {
            return prefix + Next();
        }
    }
}
