/*
 * Builds identifiers from an optional 14-digit UTC timestamp taken from the injected clock,
 * followed by a 12-character random part from the shortid library. Next(prefix) puts a caller
 * prefix in front.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions Options = new() {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the library's character pool globally, so each construction affects every ShortId
        // user in the process.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        return (includeTimestamp ? $"{clock.UtcNow:yyyyMMddHHmmss}" : string.Empty) + GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(Options);
    }
}
