using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
        
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Restores shortid's default alphabet for the whole process. Options
        // disables special characters anyway.
        ShortId.Reset();
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool withDate)
    {
        // Ids come out as an optional 14-character UTC stamp plus a 12-character shortid. The HH
        // specifier is the 24-hour clock, so the stamp does not repeat within a day.
        return $"{(!withDate ? string.Empty : $"{clock.UtcNow:yyyyMMddHHmmss}")}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateShortId() => ShortId.Generate(Options);
}
