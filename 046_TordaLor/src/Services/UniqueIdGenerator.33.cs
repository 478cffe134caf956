/*
 * Builds IDs from an optional clock timestamp followed by a 12-character alphanumeric shortid
 * string.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId is static, so this character set applies to every ShortId caller in the process.
        ShortId.SetCharacters("0123456789abcdefghijklmonpqrstuvwxyzABCDEFGHIJKLMONPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // When included, the timestamp is joined directly to the short ID with no separator.
        return (includeTimestamp ? $"{clock.UtcNow:yyyy-MM-dd-hh-mm-ss-fff}" : "") + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }

    private readonly IClock clock;
    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
}
