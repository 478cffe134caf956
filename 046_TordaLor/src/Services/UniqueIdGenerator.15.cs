/*
 * Builds string identifiers from an optional UTC timestamp, formatted as yyMMddHHmmss, followed by
 * a 12-character ShortId of letters and digits. The timestamp comes from the injected clock, and
 * an optional prefix can be placed in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId's character set is static library state, so each construction resets it for
        // every caller in the process.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool useDateTime)
    {
        // The format yields 12 digits, so a timestamped id is 24 characters before any prefix.
        var datetimeComponent = useDateTime ? $"{clock.UtcNow:yyMMddHHmmss}" : "";
        return $"{datetimeComponent}{NextNonIncremental()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string NextNonIncremental()
    {
        return ShortId.Generate(new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        });
    }
}
