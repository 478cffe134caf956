/*
 * Produces 12-character ids from letters and digits through the shortid library, by default
 * prefixed with the clock's current UTC time in a resolved format. The constructor replaces
 * shortid's static character pool, which affects every later ShortId.Generate call in the process.
 */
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
        ShortId.SetCharacters(StringResolver.GetString(29056));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        var prefix = includeTimestamp
            ? clock.UtcNow.ToString(StringResolver.GetString(31648))
            : "";
        return prefix + GenerateId();
    }

    /// <summary>
    /// The result is the given prefix, then the timestamp, then the random id.
    /// </summary>
    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(Options);
    }
}
