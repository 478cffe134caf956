/*
 * Builds unique string ids with the shortid library, using a 12-character random part of letters
 * and digits from the alphabet set in the constructor. Next puts the injected clock's UTC time,
 * formatted with a resource format string, in front of that part, and the prefix overload adds a
 * caller string before everything.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12
    };
    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call, so the alphabet applies to every ShortId.Generate call
        // in the process, not only to this instance.
        ShortId.SetCharacters(ResourceStrings.GetString(23695));
    }

    public string Next()
    {
        return BuildId(prependDate: true);
    }

    public string BuildId(bool prependDate)
    {
        // When prependDate is false, the id is only the 12-character random part.
        return (prependDate ? clock.UtcNow.ToString(ResourceStrings.GetString(23973)) : "") + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
