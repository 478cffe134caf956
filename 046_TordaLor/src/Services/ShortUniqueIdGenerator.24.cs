/*
 * Builds IDs by appending a 12-character random ShortId, drawn from letters and numbers with no
 * special characters, to an optional UTC timestamp in yyyy-MM-dd-HH-mm-ss form. Next(prefix) puts
 * a caller-supplied string in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Config = new GenerationOptions { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The ShortId character pool is static, so each construction resets it for every ShortId
        // caller in the process.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return BuildIdWithTimestamp(true);
    }

    public string BuildIdWithTimestamp(bool includeTime)
    {
        var timeStr = !includeTime ? "" : $"{clock.UtcNow:yyyy-MM-dd-HH-mm-ss}";
        return timeStr + Generate();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Generate()
    {
        return ShortId.Generate(Config);
    }
}
