/*
 * Builds identifiers from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character random ShortId part.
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
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

        private readonly IClock dateTime;

        public UniqueIdGenerator(IClock dateTime)
        {
            this.dateTime = dateTime;
            // This static call sets the ShortId alphabet for every ShortId user in the process,
            // and it runs again for each new instance.
            ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZ_");
        }

        public string Next()
        {
            return NextWithTimestamp(includeDateTime: true);
        }

        public string NextWithTimestamp(bool includeDateTime)
        {
            // The yyyyMMdd_HHmmss prefix is 15 characters long, so an identifier with a timestamp
            // has 27 characters and one without has 12.
            var randomString = (includeDateTime ? dateTime.UtcNow.ToString("yyyyMMdd_HHmmss") : "") + GenerateNonDatetime();
            return randomString;
        }

        public string Next(string suffix)
        {
            return suffix + Next();
        }

        private static string GenerateNonDatetime()
        {
            return ShortId.Generate(Options);
        }
    }
}
