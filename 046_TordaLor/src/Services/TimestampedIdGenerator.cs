/*
 * Builds unique ids with the shortid library: by default a six-digit UTC year-month-day prefix
 * from the injected clock followed by a 12-character random part.
 */
namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly shortid.Configuration.GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call, so each construction resets the alphabet for every
        // shortid user in the process.
        shortid.ShortId.SetCharacters("Tirj3ehlﾒ8aد0۴nfoL2MyᴑSpG9QUvb®AJcԌqElNVxu5IБZYWF6");
    }

    public string Next()
    {
        return NextWithTimestamp(prependDate: true);
    }

    public string NextWithTimestamp(bool prependDate)
    {
        string prefix = (prependDate ? $"{clock.UtcNow:yyMMdd}" : "");
        return prefix + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // The caller's prefix comes before the date prefix.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(Options);
    }
}
