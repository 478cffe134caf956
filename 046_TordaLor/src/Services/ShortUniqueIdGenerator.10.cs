/*
 * Builds string ids from an optional 14-digit UTC timestamp taken from the injected clock,
 * followed by a 12-character shortid value with numbers on and special characters off.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The alphabet is set on the static ShortId class, so every construction resets it for all
        // callers in the process.
        ShortId.SetCharacters("abcdef0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestampPrefix)
    {
        var timestampPrefix = includeTimestampPrefix ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
        return timestampPrefix + NextID();
    }

    /// <summary>
    /// The caller's prefix goes before the timestamp.
    /// </summary>
    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string NextID()
    {
        return ShortId.Generate(Options);
    }
}
