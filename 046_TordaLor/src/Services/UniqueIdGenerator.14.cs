/*
 * Produces twelve-character ids from the shortid library using a digit alphabet. Next prefixes
 * each id with the clock's UTC date as six yyMMdd digits, and the prefix overload adds caller text
 * before that.
 */
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Changes the shortid alphabet globally, so it affects every caller of the library.
        shortid.ShortId.SetCharacters("0123456789");
    }

    public string Next()
    {
        return Generate(true);
    }

    public string Generate(bool prefixWithDate)
    {
        return (prefixWithDate ? $"{clock.UtcNow:yyMMdd}" : "") + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(Options);
    }
}
