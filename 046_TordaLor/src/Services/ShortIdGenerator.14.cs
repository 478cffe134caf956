/*
 * Builds unique ids from an optional UTC timestamp token and a 12-character random short id, with
 * an optional caller prefix placed ahead of both.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The character set is global to the short-id library, so each construction resets it for
        // every caller in the process.
        ShortId.SetCharacters("1234567890abcdef");
    }

    public string Next()
    {
        return this.NextTimestamped(true);
    }

    public string NextTimestamped(bool includeTimestamp)
    {
        var timestampToken = !includeTimestamp ? string.Empty : $"{clock.UtcNow:yyyyMMdd-HHmm-ss-}";
        return timestampToken + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(options);
    }
}
