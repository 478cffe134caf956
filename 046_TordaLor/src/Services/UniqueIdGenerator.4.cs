/*
 * Builds ids from an optional 14-digit UTC timestamp taken from the injected clock, followed by a
 * 12-character shortid drawn from lowercase letters and digits. Next(prefix) puts the prefix
 * before that.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static, so each construction resets the library-wide alphabet.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool useCurrentTime)
    {
        var dateString = useCurrentTime ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
        return dateString + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
