/*
 * Builds string identifiers from an optional UTC timestamp followed by a 12-character shortid
 * value with no special characters. The constructor installs Alphabet through ShortId's static
 * SetCharacters, so that setting is shared process-wide.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed partial class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions GenerationOptions = new GenerationOptions
        {
            UseSpecialCharacters = false, UseNumbers = true, Length = 12
        };

        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;

            ShortId.SetCharacters(Alphabet);
        }

        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool withTimestamp)
        {
            // The format gives 18 characters, eight date digits, a dash, then hours to
            // milliseconds, glued directly to the random part.
            var idSuffix = withTimestamp ? $"{clock.UtcNow:yyyyMMdd-HHmmssfff}" : string.Empty;

            return $"{idSuffix}{NextIdentity()}";
        }

        public string Next(string prefix)
        {
            // The prefix is joined with no separator and always gets the timestamp form.
            return prefix + Next();
        }

        private static string NextIdentity()
        {
            return ShortId.Generate(GenerationOptions);
        }
    }
}
