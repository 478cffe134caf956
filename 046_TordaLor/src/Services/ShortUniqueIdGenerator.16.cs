/*
 * Builds string IDs with the shortid library. Next prepends the clock's UTC time as
 * yyyyMMddHHmmss, which is 14 digits, to a 12-character letters-and-digits id, giving 26
 * characters plus any prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private readonly IClock clock;
        private static readonly shortid.Configuration.GenerationOptions Options = new shortid.Configuration.GenerationOptions()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // ShortId.SetCharacters is static, so this character set applies process-wide and is
            // set again on every construction.
            ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }

        public string NextWithTimestamp(bool includeTimestamp)
        {
            var str = !includeTimestamp ? "" : $"{clock.UtcNow:yyyyMMddHHmmss}";
            return str + GenerateShortId();
        }

        public string Next(string prefix)
        {
            var str = prefix + Next();
            return str;
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
