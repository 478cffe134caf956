/*
 * Produces ids of twelve characters from the shortid library, drawn from a configured alphabet
 * with numbers but no special characters. Next puts the current UTC time in front, formatted with
 * a resource pattern, and Next(prefix) adds a caller prefix before that.
 */
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    public ShortIdGenerator(IClock utcClock)
    {
        clock = utcClock;
        // The library's alphabet is static, so each construction resets it for every shortid
        // caller in the process.
        shortid.ShortId.SetCharacters(StringResources.GetString(3413));
    }

    private static readonly shortid.Configuration.GenerationOptions Options = new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

    public string Next()
    {
        return this.NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool includeTimestamp)
    {
        var prefix = !includeTimestamp ? "" : clock.UtcNow.ToString(StringResources.GetString(3357));
        return prefix + GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + this.Next();
    }

    private static string GenerateId()
    {
        return shortid.ShortId.Generate(Options);
    }
}
