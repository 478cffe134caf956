/*
 * Builds numeric identifiers from the shortid library, by default prefixed with a yyMMdd date from
 * the injected clock, with an optional caller prefix placed in front of that.
 */
namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions generateOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static on the library, so constructing this class changes the character
        // set for every shortid call in the process.
        shortid.ShortId.SetCharacters(
            "1234567890");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeDate)
    {
        var datePrefix = !includeDate ? "" : $"{clock.UtcNow:yyMMdd}";
        return datePrefix + GenerateRandomId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateRandomId()
    {
        return shortid.ShortId.Generate(generateOptions);
    }
}
