/*
 * Generates ids built from a 12-character shortid of lowercase letters and digits. By default the
 * id is preceded by the injected clock's UTC date as yyMMdd, and an optional caller prefix goes in
 * front of that.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions options = new() {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static on ShortId, so every construction resets the alphabet for the
        // whole process.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz0123456789");
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool useClock)
    {
        // With the clock, an id is 6 date digits plus 12 characters, 18 in total. Without the
        // clock it is only the 12 characters.
        return $"{(useClock ? $"{clock.UtcNow:yyMMdd}" : "")}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(options);
    }
}
