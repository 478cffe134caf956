/*
 * Produces short random ids from the shortid library, optionally preceded by the clock's current
 * UTC time or by a prefix the caller supplies.
 */
using JetBrains.Annotations;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    /// <summary>
    /// Ids are twelve characters drawn from letters and digits, with no special characters.
    /// </summary>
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
        // This sets the alphabet process-wide for every ShortId user, limiting ids to ASCII
        // letters plus the digits that UseNumbers allows.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The round-trip "O" format writes a full ISO 8601 timestamp directly before the id, with
        // no separator.
        var dateString = !includeTimestamp ? "" : $"{clock.UtcNow:O}";
        return dateString + Next_raw();
    }

    public string Next([CanBeNull] string prefix)
    {
        // A null prefix concatenates as empty, which leaves just the timestamped id.
        return prefix + Next();
    }

    private static string Next_raw()
    {
        return ShortId.Generate(Options);
    }
}
