/*
 * Builds string IDs from the shortid library: 12 characters, letters and digits only. By default
 * each ID is preceded by the injected clock's UTC time. Callers can also add their own prefix.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The character set is passed to a static shortid setting, and this runs on every
        // construction.
        ShortId.SetCharacters(Chars.CleanAlphaNumeric);
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool prependTimestamp)
    {
        // The timestamp uses yyyy-MM-dd-HH-mm-ss and is joined directly to the ID with no
        // separator.
        var timestamp = !prependTimestamp ? string.Empty : $"{clock.UtcNow:yyyy-MM-dd-HH-mm-ss}";
        var id = GenerateId();
        return $"{timestamp}{id}";
    }

    public string Next(string prefix)
    {
        // The caller's prefix goes before the timestamp.
        return $"{prefix}{Next()}";
    }

    private static string GenerateId()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
