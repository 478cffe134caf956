/*
 * Builds ids by putting an optional hour stamp from the injected clock and an optional caller
 * prefix in front of a 12-character shortid value. The constructor sets the static shortid
 * alphabet, so generation uses that alphabet once an instance exists.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseNumbers = true,
        UseSpecialCharacters = false,
        Length = 12
    };

    public ShortIdGenerator(IClock time)
    {
        clock = time;
        ShortId.SetCharacters("-_0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool current)
    {
        // "hh" is the 12-hour hour, so 03:00 and 15:00 UTC both give "-03", and the random part
        // follows with no separator.
        return (current ? $"{clock.UtcNow:yyyyMMdd-hh}" : "") + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // The prefix goes before the hour stamp, giving prefix + stamp + random part.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
