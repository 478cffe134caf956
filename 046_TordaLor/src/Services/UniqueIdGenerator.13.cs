/*
 * Builds string ids from an optional prefix, an optional UTC timestamp from the injected clock,
 * and a random ShortId part of 12 letters and digits.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator: IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
        
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId's character set is static, so every construction resets it for the whole
        // process.
        ShortId.SetCharacters("abcdefghijklmonpqrstuvwxyz1234567890");
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool includeTimeStamp)
    {
        // Fields run seconds, minutes, hours, day, month, year, giving 14 digits.
        var timestampString = includeTimeStamp ? $"{clock.UtcNow:ssmmHHddMMyyyy}" : string.Empty;
        return timestampString + GenerateId();
    }

    public string Next(string prefix)
    {
        // The prefix overload always includes the timestamp, so the result is prefix, then 14
        // timestamp digits, then the random part.
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
