/*
 * Builds string IDs from an optional UTC timestamp from the injected clock plus a 12-character
 * ShortId part drawn from lowercase letters.
 */
using System.Security.Cryptography;
using System.Threading.Channels;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions IdGenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static on ShortId, so every construction resets the alphabet used by
        // all later Generate calls.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool includeTimestamp)
    {
        // With a timestamp the ID is 14 digits followed by the 12 random characters, 26 in all;
        // without one it is just the 12.
        return (includeTimestamp
                   ? $"{clock.UtcNow:yyyyMMddHHmmss}"
                   : string.Empty) +
               CreateRandomPart();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string CreateRandomPart()
    {
        return ShortId.Generate(IdGenerationOptions);
    }
}
