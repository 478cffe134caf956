/*
 * Builds identifiers from an optional clock-based timestamp followed by a 12-character random part
 * of letters and digits from shortid, with an optional prefix in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions DefaultGenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters changes shortid's process-wide alphabet, so each construction applies it
        // for all callers.
        ShortId.SetCharacters("0123456789abcdefghijklmonpqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextTimestamped(true);
    }

    public string NextTimestamped(bool appendDatetime)
    {
        // The UTC time is written as day, short month, two-digit year, time, offset and
        // milliseconds, and is joined directly to the random part.
        var datetime = appendDatetime ? $"{clock.UtcNow:ddMMMyy_HHmmss_zzzfff}" : "";
        return datetime + Generate();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Generate()
    {
        return ShortId.Generate(DefaultGenerationOptions);
    }
}
