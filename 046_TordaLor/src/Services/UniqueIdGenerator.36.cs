/*
 * Builds string ids from an optional UTC timestamp, read from the injected clock, followed by a
 * random 12-character short id made of letters and digits.
 */
using TordaLor.Services;
using shortid;
using shortid.Configuration;
namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options;
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the alphabet on the static ShortId class, so the change applies process-wide and
        // not just to this instance.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The timestamp adds 12 digits, so Next() returns 24 characters, Next("ab") returns 26,
        // and NextWithTimestamp(false) returns only the 12-character short id.
        return ((((!includeTimestamp ? 0 : 1) == 0) ? "" : $"{clock.UtcNow:yyMMddHHmmss}") ?? "") + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }

    static UniqueIdGenerator()
    {
        Options = new GenerationOptions { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
    }
}
