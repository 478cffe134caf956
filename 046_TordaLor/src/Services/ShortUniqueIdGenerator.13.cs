/*
 * Builds ids from an optional UTC timestamp, taken from the injected clock, followed by a
 * 12-character random part made of letters and digits from the shortid library. Next always
 * includes the timestamp, and Next(prefix) puts the prefix before all of it.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions IdOptions = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the character set for the whole shortid library, so it affects every ShortId call
        // in the process, not just this instance.
        global::shortid.ShortId.SetCharacters(FormatStrings.nsbqokqifo(48536));
    }

    public string Next()
    {
        return BuildId(true);
    }

    public string BuildId(bool includeTimestamp)
    {
        // With includeTimestamp false, only the random part is returned.
        var timestamp = includeTimestamp ? clock.UtcNow.ToString(FormatStrings.nsbqokqifo(48421)) : "";
        return timestamp + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(IdOptions);
    }
}
