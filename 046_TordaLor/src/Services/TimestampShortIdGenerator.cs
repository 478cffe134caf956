/*
 * Makes string IDs from an optional UTC timestamp of the injected clock followed by a 12-character
 * random part from shortid. Next always adds the timestamp, and Next(prefix) puts the caller's
 * prefix in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class TimestampShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public TimestampShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId is static, so this alphabet applies to every ShortId caller in the process, not
        // just this instance.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool addDate)
    {
        // The format yyMMddHHmmssff gives 14 digits, so a dated ID is 26 characters long and an
        // undated one is 12.
        return $"{(addDate ? $"{clock.UtcNow:yyMMddHHmmssff}" : "")}{Generate()}";
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Generate()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
