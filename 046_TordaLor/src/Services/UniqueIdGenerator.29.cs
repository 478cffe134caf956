/*
 * Builds identifiers from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character random body from shortid, drawn from lowercase letters and digits.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    static readonly GenerationOptions ShortIdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The timestamp always has the 15-character form yyyyMMdd_HHmmss, with no separator before
        // the body, so a timestamped id is 27 characters long.
        var timestampRepresentation = includeTimestamp ? $"{clock.UtcNow:yyyyMMdd_HHmmss}" : "";
        var result = $"{timestampRepresentation}{GeneratedBodyLazy()}";
        return result;
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GeneratedBodyLazy()
    {
        return ShortId.Generate(ShortIdOptions);
    }
}
