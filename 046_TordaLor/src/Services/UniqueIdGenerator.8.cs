/*
 * Builds ids from a 12-character shortid value with numbers and no special characters. By default
 * the id is preceded by the clock's UTC time in a looked-up format, and the prefix overload adds
 * caller text before both parts.
 */
using TordaLor.Logging;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions Options = new shortid.Configuration.GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters sets the library's alphabet globally, so each new generator resets it for
        // every generator.
        shortid.ShortId.SetCharacters(StringLookup.GetString(35188));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // Passing false leaves only the random part, with no timestamp.
        return ((!includeTimestamp) ? "" : clock.UtcNow.ToString(StringLookup.GetString(35520))) + GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return shortid.ShortId.Generate(Options);
    }
}
