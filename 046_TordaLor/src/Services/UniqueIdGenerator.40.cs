/*
 * Builds identifiers from a 12-character numeric shortid, optionally preceded by a UTC timestamp
 * from the injected clock and by a caller prefix.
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
        // SetCharacters is static, so it changes the alphabet for all ShortId use in the process,
        // and every construction sets it again.
        ShortId.SetCharacters("9876543210");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool includeTimestamp)
    {
        // The timestamp reads year-month-day, hour-minute-second, then five fraction digits, with
        // each part followed by a hyphen.
        return (includeTimestamp ? $"{clock.UtcNow:yyMMdd-HHmmss-fffff-}" : "") + Generate();
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string Generate()
    {
        return ShortId.Generate(ShortIdConfiguration);
    }
}
