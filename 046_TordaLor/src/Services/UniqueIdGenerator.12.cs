/*
 * Builds string ids from a 12-character ShortId made of lowercase letters and digits, optionally
 * prefixed with the clock's UTC time and an extra caller prefix. Next and Next(prefix) always
 * include the timestamp.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions IdOptions = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // This static call sets the ShortId alphabet globally and runs again on every
        // construction.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }
    
    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(
        bool includeDate
        )
    {
        // With a date the result is 8 date digits, an underscore, 6 time digits and an underscore,
        // followed by the 12-character id, giving 28 characters in all.
        return $"{(includeDate ? $"{clock.UtcNow:yyyyMMdd_HHmmss_}" : "")}{ GenerateNew()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateNew()
    {
        return ShortId.Generate(IdOptions);
    }
}
