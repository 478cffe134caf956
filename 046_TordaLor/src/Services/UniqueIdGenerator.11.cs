/*
 * Makes short unique IDs of 12 uppercase letters and digits, optionally prefixed with a 12-digit
 * UTC timestamp, for 24 characters in all.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions ShortIdConfiguration = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the library-wide alphabet, so it affects every ShortId call in the process.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimePrefix)
    {
        // The yyMMddHHmmss prefix makes timestamped IDs sort by creation second.
        return (includeTimePrefix ? $"{clock.UtcNow:yyMMddHHmmss}" : "") + NextRaw();
    }

    public string Next(string prefix)
    {
        // The caller's prefix goes before the timestamp.
        return prefix + Next();
    }

    private static string NextRaw()
    {
        return ShortId.Generate(ShortIdConfiguration);
    }
}
