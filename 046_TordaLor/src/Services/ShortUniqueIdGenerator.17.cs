/*
 * Builds string IDs from an optional UTC timestamp and a 12-character shortid value of digits and
 * ASCII letters, with an optional caller prefix in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions IdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters changes static library state, so each construction resets the alphabet for
        // every shortid caller in the process.
        ShortId.SetCharacters("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextCore(true);
    }

    public string NextCore(bool includeTimestamp)
    {
        string obj;
        if (!includeTimestamp)
        {
            obj = "";
        }
        else
        {
            // The pattern always gives 14 digits, so Next() returns 26 characters: 14 for the
            // timestamp plus 12 generated ones.
            obj = $"{clock.UtcNow:yyyyMMddHHmmss}";
        }

        return obj + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(IdOptions);
    }
}
