/*
 * Builds identifiers of 12 shortid characters from lowercase letters and digits, preceded by
 * default by the clock's UTC date as yyMMdd and optionally by a caller prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool includeTimestamp)
    {
        // With the timestamp the id is 18 characters, six date digits then twelve generated ones;
        // without it, just the twelve.
        return $"{(includeTimestamp ? $"{clock.UtcNow:yyMMdd}" : "")}{GenerateId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateId()
    {
        return ShortId.Generate(Options);
    }

    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };
}
