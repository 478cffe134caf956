/*
 * Builds IDs from an optional UTC timestamp prefix followed by a 12-character random key from the
 * shortid library, with special characters off and digits on. Next and Next(prefix) always include
 * the timestamp, while NextWithTimestamp(false) returns only the random key.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions GenerationOptions;

    static ShortUniqueIdGenerator()
    {
        GenerationOptions = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
    }

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
            
        // SetCharacters is a static call, so every construction replaces the alphabet used by all
        // ShortId generation.
        ShortId.SetCharacters("abcdefgijkmnopqrstwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // "HH" is the 24-hour clock, so morning and afternoon times get different prefixes.
        var prefix = (includeTimestamp ? $"{clock.UtcNow:yyyyMMddHHmmssfff}" : "");
        // The 17-digit timestamp, from year down to milliseconds, plus the 12-character key gives
        // a 29-character ID.
        return prefix + NextKeyInternal();
    }
        
    public string Next(string prefix)
    {
        return prefix + Next();
    }
        
    private static string NextKeyInternal()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
