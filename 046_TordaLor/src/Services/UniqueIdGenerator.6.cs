/*
 * Builds identifiers from an optional UTC timestamp prefix in yyMMddHHmmssfff form (15 digits),
 * followed by a 12-character random ShortId part without special characters. Next(salt) puts the
 * salt in front of the timestamped form.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Replaces the character set of the static ShortId class, which affects every generator
        // and runs again on each construction.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool addTimestamp)
    {
        string timeSection;
        if (!addTimestamp)
        {
            timeSection = string.Empty;
        }
        else
        {
            timeSection = $"{clock.UtcNow:yyMMddHHmmssfff}";
        }
        return timeSection + GenerateRandom();
    }

    public string Next(string salt)
    {
        return salt + Next();
    }

    private static string GenerateRandom()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
