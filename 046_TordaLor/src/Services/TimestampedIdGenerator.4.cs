/*
 * Builds IDs from an optional 15-digit UTC timestamp (yyMMddHHmmssfff from the injected clock)
 * followed by a 12-character shortid key, with an optional caller prefix in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    
    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static on ShortId, so each constructor call resets the alphabet for
        // every ShortId user in the process.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next() => NextTimestamped(true);

    public string NextTimestamped(bool appendEpoch)
    {
        var epoch = appendEpoch ? $"{clock.UtcNow:yyMMddHHmmssfff}" : "";
        return epoch + GetUniqueKey();
    }

    public string Next(string prefix) => prefix + Next();
    
    private static string GetUniqueKey() => ShortId.Generate(Options);
}
