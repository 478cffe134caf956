/*
 * Builds string ids from a UTC timestamp from the injected clock plus a 12-character random short
 * id without special characters. Next and Next(prefix) always include the timestamp, and
 * NextTimestamped(false) returns the short id alone.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the static ShortId alphabet on every construction, which affects all ShortId
        // callers in the process.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_-");
    }

    public string Next()
    {
        return NextTimestamped(true);
    }

    public string NextTimestamped(bool useTimestamp)
    {
        // Two-digit year, month, day, then time to milliseconds, joined directly to the id with no
        // separator.
        var timestamp = useTimestamp ? $"{clock.UtcNow:yy-MM-dd HH:mm:ss.fff}" : "";
        return timestamp + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // Result is prefix, then timestamp, then short id.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
