/*
 * Builds short random ids with the shortid library, optionally prefixed with the current UTC date
 * from the injected clock.
 */
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Optional;
using TordaLor.Native;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    /// <summary>
    /// Each generated part is 12 characters long, may contain digits, and has no special
    /// characters.
    /// </summary>
    private static readonly GenerationOptions ShortidGenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    /// <summary>
    /// Every construction calls the static ShortId.SetCharacters, which resets the character set
    /// for all ShortId use in the process.
    /// </summary>
    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ReSharper disable once StringLiteralTypo
        shortid.ShortId.SetCharacters("abcdefghijkmlnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ-_"); 
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool showPrefix)
    {
        // The date is a two-digit year, month and day joined by hyphens, followed directly by the
        // id with no separator.
        return (showPrefix ? clock.UtcNow.ToString("yy-MM-dd") : "") + NextInternal();
    }

    public string Next(string prefix)
    {
        // The caller's prefix goes in front of the dated id, so the result still carries the date.
        return prefix + Next();
    }

    private static string NextInternal()
    {
        return shortid.ShortId.Generate(ShortidGenerationOptions);
    }
}
