/*
 * Builds text ids from an optional UTC timestamp taken from the injected clock plus a 12-character
 * ShortId. The ShortId uses a fixed alphabet and no special characters.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12};

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call into the shortid library, so each new instance resets the
        // alphabet for every user of that library in the process.
        ShortId.SetCharacters("abcdefghikmnopqrstuvwxyz0123456789");
    }
    public string Next()
    {
        return NextWithTimestamp(withDateTimePrefix: true);
    }

    public string NextWithTimestamp(bool withDateTimePrefix)
    {
        // The format yyMMdd_HHmmss gives 13 characters, so an id from Next() is 13 + 12 = 25
        // characters long, and Next(prefix) adds the prefix length on top.
        var dateTimePrefix = !withDateTimePrefix ? "" : $"{clock.UtcNow:yyMMdd_HHmmss}";
        return $"{dateTimePrefix}{GenerateShortId()}";        
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
