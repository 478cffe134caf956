/*
 * Builds ids from an optional timestamp, taken from the injected clock and formatted with a
 * resource pattern, followed by a 12-character shortid part with numbers allowed and special
 * characters excluded. The constructor sets the library's static character set, so every ShortId
 * call in the process uses it.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false, UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        ShortId.SetCharacters(ResourceStrings.GetString(36129));
    }

    public string Next()
    {
        return Generate(true);
    }

    public string Generate(bool includeTimestamp)
    {
        return (includeTimestamp ? clock.UtcNow.ToString(ResourceStrings.GetString(36169)) : "") + GenerateShortId();
    }

    public string Next(string?
        prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
