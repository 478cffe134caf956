/*
 * Builds unique ids from a 12-character lowercase alphanumeric random string, by default prefixed
 * with the clock's UTC time and optionally with a caller-supplied prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions LongIdOptions = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;
            // This sets ShortId's character set for the whole process, not just for this instance.
            ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz0123456789");
        }

        public string Next()
        {
            return NextWithTimestamp(true);
        }
        
        public string NextWithTimestamp(bool addTimestamp)
        {
            // The timestamp is 19 characters (14 digits, a dot, 4 fraction digits), so the default
            // id is 31 characters.
            return (addTimestamp ? $"{clock.UtcNow:yyyyMMddHHmmss.ffff}" : "") + NextId();
        }

        public string Next(string preffix)
        {
            return preffix + Next();
        }

        private static string NextId()
        {
            return ShortId.Generate(LongIdOptions);
        }
    }
}
