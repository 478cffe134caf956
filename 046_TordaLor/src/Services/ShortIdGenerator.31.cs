/*
 * Builds ids from a 12-character shortid random part with no special characters, optionally
 * prefixed by the injected clock's UTC date as yyMMdd and by a caller-supplied prefix.
 */
using System;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId is static, so this alphabet applies process-wide and is reset on every
        // construction.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvw1234567890");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool withTimestamp)
    {
        var prefix = withTimestamp ? $"{clock.UtcNow:yyMMdd}" : "";
        return $"{prefix}{NextRandom()}";
    }

    public String Next(string prefix)
    {
        // Caller prefix comes first, then the date, e.g. "ord" gives 3 + 6 + 12 = 21 characters.
        return $"{prefix}{Next()}";
    }

    private static string NextRandom()
    {
        return ShortId.Generate(Options);
    }
}
