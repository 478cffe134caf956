/*
 * Builds ids from a 14-digit UTC timestamp (yyyyMMddHHmmss) followed by a 12-character shortid
 * string with no special characters, 26 characters in all. NextId(false) drops the timestamp, and
 * Next(prefix) puts the given text in front.
 */
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimestampedIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions IdOptions = new shortid.Configuration.GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public TimestampedIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters changes shortid's static alphabet, so each construction resets it for
        // every caller in the process.
        shortid.ShortId.SetCharacters(StringResolver.GetString(18479));
    }

    public string Next()
    {
        return NextId(true);
    }

    public string NextId(bool includeTimestamp)
    {
        return $"{(!includeTimestamp ? "" : $"{clock.UtcNow:yyyyMMddHHmmss}")}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(IdOptions);
    }
}
