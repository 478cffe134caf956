/*
 * Builds IDs from an optional UTC minute stamp (yyMMddHHmm, ten digits) followed by a 12-character
 * ShortId without special characters; the prefix overload puts caller text in front.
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
        // This sets the library's static character set each time an instance is constructed.
        ShortId.SetCharacters("0A1B2C3D4E5F6G7H8I9J");
    }

    public string Next()
    {
        return Generate(includeTimestamp: true);
    }

    public string Generate(bool includeTimestamp)
    {
        // Without the timestamp, the result is only the 12-character random part.
        string text = (includeTimestamp ? $"{clock.UtcNow:yyMMddHHmm}" : "");
        return text + GenerateShortId();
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
