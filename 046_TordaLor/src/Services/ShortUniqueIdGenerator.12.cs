/*
 * Builds string ids from the shortid library: twelve characters drawn from letters and digits,
 * optionally preceded by the clock's UTC time formatted as yyMMdd-HHmmss-.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly GenerationOptions ShortIdOptions = new()
    {
        UseSpecialCharacters = false, UseNumbers = true,
        Length = 12
    };

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call, so each constructed instance resets the shared character
        // pool for all generation.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
    }

    public string Next()
    {
        return BuildId(useDatePrefix: true);
    }

    public string BuildId(bool useDatePrefix)
    {
        // The format ends with a dash, so an id reads time, dash, then the random part; without
        // the prefix only the random part remains.
        var prefix = !useDatePrefix ? "" : $"{clock.UtcNow:yyMMdd-HHmmss-}";
        return prefix + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(ShortIdOptions);
    }
}
