/*
 * Builds string ids from the shortid library: a 12-character random part from a letters-and-digits
 * alphabet, preceded by a clock-based timestamp when asked, and by a caller prefix in
 * Next(string).
 */
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions IdOptions = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static in the library, so each construction resets the alphabet for
        // every shortid user in the process.
        shortid.ShortId.SetCharacters("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeDate)
    {
        // With includeDate false the id is only the random part.
        return (includeDate ? $"{clock.UtcNow:yyyyMMddHHmmssmm}" : "") + GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return shortid.ShortId.Generate(IdOptions);
    }
}
