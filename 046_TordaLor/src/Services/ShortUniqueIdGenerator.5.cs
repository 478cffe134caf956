/*
 * Builds short random ids with the shortid library, using the configured 12 letters and digits and
 * no special characters. Next() always puts a UTC timestamp from the injected clock in front, and
 * Next(prefix) puts the caller's text before that timestamp.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions GenerateIdConfig = new GenerationOptions()
        {
            UseSpecialCharacters = false, 
            UseNumbers = true,
            Length= 12
        };
        
        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            ShortId.SetCharacters("");
        }

        public string Next()
        {
            return NextTimestamped(true);
        }

        public string NextTimestamped(bool timePrefixed)
        {
            // The timestamp part is 23 characters long, so a time-prefixed id is 35 characters
            // when the library returns the configured 12.
            return (timePrefixed
                       ? $"{clock.UtcNow:yyyy-MM-dd.HH-mm-ss-fff}"
                       : string.Empty)
                   + GenerateCore();
        }

        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string GenerateCore()
        {
            return ShortId.Generate(GenerateIdConfig);
        }
    }
}
