/*
 * Builds string IDs from an optional UTC timestamp, taken from the injected clock, followed by a
 * 12-character shortid value drawn from a configured character set.
 */
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock _clock;

    public ShortIdGenerator([NotNull] IClock clock)
    {
        _clock = clock;
        // ShortId.SetCharacters changes the library's static alphabet, so each new instance resets
        // it for every caller in the process.
        ShortId.SetCharacters(ResourceStrings.GetString(22752));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool useTimestamp)
    {
        return $"{(useTimestamp ? _clock.UtcNow.ToString(ResourceStrings.GetString(22745)) : "")}{CreateUniqueId()}";
    }

    public string Next(string prefix)
    {
        // The prefix is placed before the timestamp and the random part.
        return prefix + Next();
    }

    private static string CreateUniqueId()
    {
        return ShortId.Generate(Options);
    }
}
