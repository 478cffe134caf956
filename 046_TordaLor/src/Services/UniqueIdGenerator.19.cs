/*
 * Builds string ids from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character shortid made of letters and digits. An optional session id can be prepended.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions Options = new GenerationOptions { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
        private readonly IClock clock;

        public UniqueIdGenerator(IClock timestampGenerator)
        {
            clock = timestampGenerator;
            // ShortId.Reset is static, so every construction acts on the library's shared
            // generator state.
            ShortId.Reset();
        }

        public string Next()
        {
            return BuildId(withTimestampPrefix: true);
        }
        
        public string BuildId(bool withTimestampPrefix)
        {
            // The yyyyMMddHHmmss prefix is 14 digits, giving a 26-character id with the
            // 12-character shortid.
            var timePrefix = !withTimestampPrefix ? "" : $"{clock.UtcNow:yyyyMMddHHmmss}";
            return timePrefix + GenerateShortId();
        }

        public string Next(string sessionId)
        {
            // The session id is prepended with no separator. A null sessionId concatenates as
            // empty.
            return sessionId + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
