/*
 * Produces IDs made of an optional UTC timestamp, formatted by the injected clock, followed by a
 * 12-character shortid string without special characters, drawn from a character set installed
 * when the generator is built.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId.SetCharacters is static, so this replaces the character set for every ShortId
        // caller in the process.
        ShortId.SetCharacters(ResourceStrings.GetString(40238));
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool includeTimestamp)
    {
        return (includeTimestamp
                   ? clock.UtcNow.ToString(ResourceStrings.GetString(40262))
                   : "") +
               GenerateShortId();
    }

    public string Next(string prefix)
    {
        // The prefix comes before the timestamp, giving prefix + timestamp + random part.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
