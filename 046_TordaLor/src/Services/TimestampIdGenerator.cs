/*
 * Builds ids from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character random string of letters and digits.
 */
namespace TordaLor.Services;

internal sealed class TimestampIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public TimestampIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the shortid library's alphabet globally, so this affects every caller of that
        // library.
        shortid.ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The format yields 18 digits (4 for the year, 2 each for month, day, hour, minute and
        // second, and 4 for ten-thousandths of a second), so Next returns 30 characters; passing
        // false returns only the 12 random ones.
        return ((!includeTimestamp) ? "" : $"{clock.UtcNow:yyyyMMddHHmmssffff}") + GenerateString();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateString()
    {
        return shortid.ShortId.Generate(Options);
    }
}
