/*
 * Builds identifiers from a UTC minute timestamp followed by a random 12-character suffix of
 * lowercase letters and digits from the shortid library.
 */
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    public ShortIdGenerator([NotNull] IClock clock)
    {
        this.clock = clock;
        // This sets the alphabet on the static ShortId class, so it applies to every ShortId call
        // in the process.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp();
    }

    public string NextWithTimestamp(bool packDateTime = true)
    {
        // The prefix is always 12 digits, so a timestamped id is 24 characters long and a bare one
        // is 12.
        return (packDateTime ? $"{clock.UtcNow:yyyyMMddHHmm}" : "") + GenerateShortId();
    }

    public string Next(string prepend)
    {
        return prepend + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(options);
    }

    private static readonly GenerationOptions options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
}
