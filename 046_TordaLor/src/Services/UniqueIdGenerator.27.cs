/*
 * Builds unique string ids from a random 12-character shortid token made of digits and lowercase
 * letters. The token can be preceded by the UTC time from the clock and by a caller prefix.
 */
using System.Reactive;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Configuration = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call, so the alphabet applies to every shortid use in the
        // process and is set again by each new instance.
        shortid.ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool includeTimestamp)
    {
        // The "u" format gives the sortable universal pattern ending in Z, placed directly before
        // the token with no separator.
        var prefix = $"{(includeTimestamp ? $"{clock.UtcNow:u}" : "")}";
        return $"{prefix}{GenerateId()}";
    }

    public string Next(string prefix)
    {
        // The caller prefix comes before the timestamp, so the result is prefix, then time, then
        // token.
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return shortid.ShortId.Generate(Configuration);
    }
}
