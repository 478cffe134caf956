/*
 * Builds ids from a 12-character shortid string over digits and lowercase letters. By default the
 * id is preceded, with no separator, by a UTC timestamp from the injected clock, and Next(prefix)
 * also puts the caller's prefix in front.
 */
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions CoreOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters changes the shortid library's static alphabet, so it also affects every
        // other shortid caller in the process.
        shortid.ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    private static string NextCore()
    {
        return shortid.ShortId.Generate(CoreOptions);
    }

    public string NextWithOptionalTimestamp(bool putTimestamp)
    {
        return (!putTimestamp ? "" : $"{clock.UtcNow:yyyy.MM.dd.HH.mm.ss:fff}") + NextCore();
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }
}
