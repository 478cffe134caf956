/*
 * Builds string IDs from an optional six-digit UTC date in yyMMdd form, taken from the injected
 * clock, followed by a 12-character random part drawn from digits and ASCII letters.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new() {UseNumbers = true, UseSpecialCharacters = false, Length = 12};

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the library's alphabet globally, so every construction resets it for all callers.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next() => NextWithDate(true);
    
    public string NextWithDate(bool prependDate) => $@"{(prependDate ? clock.UtcNow.ToString("yyMMdd") : "")}{Generate()}";

    public string Next(string idPrefix) => $"{idPrefix}{Next()}";
    
    private static string Generate() => ShortId.Generate(GenerationOptions);
}
