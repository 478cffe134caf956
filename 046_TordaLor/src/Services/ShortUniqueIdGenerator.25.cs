using System;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    /// <summary>
    /// Generates unique ID composed of random sequence and current DateTime
    /// </summary>
    internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
    {
        /// <summary>
        /// Twelve characters, letters and numbers only, with no special characters.
        /// </summary>
        private static readonly GenerationOptions GenerationOptions = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12,
        };
        private readonly IClock clock;

        public ShortUniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // Sets the library's character set process-wide, so every ShortId call in the process
            // is affected, not just this instance.
            ShortId.SetCharacters(@"0123456789_ABCDEFGHIJKLMNOPQRSTUVWXYZ-abcdefghijklmnopqrstuvwxyz");
        }

        /// <summary>
        /// Generates unique ID composed of random sequence and current DateTime
        /// </summary>
        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool enableDateTime)
        {
            // The stamp is UTC to a tenth of a microsecond, so IDs sort by time; for example
            // 20240101-120000-0000000- followed by the random part.
            var unixId = enableDateTime ? $"{clock.UtcNow:yyyyMMdd-HHmmss-fffffff-}" : string.Empty;
            return unixId + GenerateRandomPart();
        }

        /// <summary>
        /// Generates unique ID composed of random sequence and current DateTime prefixed by prefix
        /// </summary>
        /// <param name="prefix">ID prefix</param>
        public string Next(string prefix)
        {
            return prefix + Next();
        }

        private static string GenerateRandomPart()
        {
            return ShortId.Generate(GenerationOptions);
        }
    }
}
