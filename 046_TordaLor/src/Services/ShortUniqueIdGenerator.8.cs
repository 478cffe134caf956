/*
 * Builds unique string ids from a clock timestamp and a 12-character random id from the shortid
 * library, optionally preceded by a caller prefix.
 */
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false, UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortUniqueIdGenerator([NotNull] IClock clock)
    {
        this.clock = clock;
        // This sets the character set globally for the shortid library, affecting every caller in
        // the process.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!-");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The timestamp part is 17 characters including its two dashes, so a timestamped id is 29
        // characters long.
        return (includeTimestamp ? $"{clock.UtcNow:yyMMdd-HHmmssfff-}" : "") + GenerateShortId();
    }

    public string Next([CanBeNull] string prefix)
    {
        // A null prefix concatenates as an empty string.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
