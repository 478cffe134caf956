/*
 * Produces 12-character ids of letters and digits with no special characters from the shortid
 * library. By default each id is preceded by the injected clock's UTC time, formatted with a
 * looked-up format string; Next(prefix) puts a caller prefix before that.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static on ShortId, so constructing this class changes the alphabet for
        // every ShortId user in the process.
        ShortId.SetCharacters(StringLookup.GetText(28995));
    }

    public string Next()
    {
        return NextWithTimestamp(addTimestamp: true);
    }

    public string NextWithTimestamp(bool addTimestamp)
    {
        return $"{((!addTimestamp) ? "" : clock.UtcNow.ToString(StringLookup.GetText(29164)))}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
