/*
 * Builds unique string ids from an optional 17-digit UTC timestamp, read from the injected clock,
 * followed by a 12-character random part from the shortid library that uses only upper-case
 * letters and digits.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;

        ShortId.SetCharacters("QWERTYUIOPASDFGHJKLZXCVBNM0123456789");
    }
    
    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeClockPrefix)
    {
        return $"{(includeClockPrefix ? $"{clock.UtcNow:yyyyMMddHHmmssfff}" : "")}{NextId()}";
    }

    public string Next(string prefix)
    {
        // Example: prefix "ab" gives "ab", then the timestamp, then 12 random characters.
        return $"{prefix}{Next()}";
    }

    private static string NextId() => ShortId.Generate(Options);
}
