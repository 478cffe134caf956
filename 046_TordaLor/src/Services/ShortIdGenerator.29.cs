/*
 * Builds unique string ids from a 12-character random part made by the shortid library, with no
 * special characters. By default it puts a UTC timestamp from the injected clock in front. The
 * constructor replaces the library's character set through a static call, so the setting is
 * library-wide.
 */
using TordaLor.Modularity;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services
{
    internal sealed class ShortIdGenerator : IUniqueIdGenerator
    {
        private static readonly GenerationOptions
            Options = new()
            {
                UseSpecialCharacters = false, 
                UseNumbers = true, 
                Length = 12
            };

        private readonly IClock clock;

        public ShortIdGenerator(IClock clock)
        {
            this.clock = clock;

            ShortId.SetCharacters("_-123456789qwertyuioplkjhgfdsazxcvbnmQWERTYUIOPLKJHGFDSAZXCVBNM");
        }

        public string Next()
        {
            return BuildId(true);
        }

        public string BuildId(bool machineReadable)
        {
            // Example: 17 timestamp digits plus 12 random characters gives 29 characters; with
            // false, only the 12 random characters remain.
            return (machineReadable ? clock.UtcNow.ToString("yyyyMMddHHmmssfff") : "") + GenerateShortId();
        }

        public string Next(string prefix)
        {
            // The prefix goes before the timestamped id.
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return ShortId.Generate(Options);
        }
    }
}
