/*
 * Builds unique string ids from a random 12-character part, optionally prefixed with the current
 * UTC time from the injected clock. Next always includes the timestamp, and Next(prefix) puts the
 * caller's text before it.
 */
using TordaLor.Scaffolding.Contracts;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions DefaultOpts = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    private readonly IClock clock;

    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // This alphabet is set on the static ShortId library, so it applies to every id generated
        // in the process after construction.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithTimestamp(prependTimestamp: true);
    }

    public string NextWithTimestamp(bool prependTimestamp)
    {
        // The timestamp and the random part are concatenated with no separator. FFF drops trailing
        // zero fractions, so the timestamp length can vary.
        return $"{(prependTimestamp ? $"{clock.UtcNow:yyyyMMdd_HHmmss_FFF}" : "")}{Generate()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string Generate()
    {
        return ShortId.Generate(DefaultOpts);
    }
}
