/*
 * Builds ids from an optional 14-digit UTC timestamp taken from the injected clock, followed by a
 * 12-character random id from the shortid library, so a timestamped id is 26 characters plus any
 * prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions ShortIdOptions = new()
    {
        UseSpecialCharacters = false, 
        UseNumbers = true, 
        Length = 12, 
    };

    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static in shortid, so every construction resets the alphabet for all
        // ShortId callers in the process.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz123456789");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(useCreationDate: true);
    }

    public string NextWithOptionalTimestamp(bool useCreationDate)
    {
        var generationDatePart = useCreationDate ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
        return $"{generationDatePart}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(ShortIdOptions);
    }
}
