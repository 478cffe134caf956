/*
 * Builds string ids from an optional UTC timestamp followed by a 12-character shortid made of
 * letters and digits. A caller-supplied prefix can be placed in front.
 */
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions shortIdgenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Runs on every construction and restores the default characters shortid draws from for all
        // of its callers.
        ShortId.Reset();
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool includeTimestamp)
    {
        // The "s" pattern yields yyyy-MM-ddTHH:mm:ss with no separator before the random part, so
        // Next() returns 19 + 12 = 31 characters.
        return $"{(includeTimestamp ? $"{clock.UtcNow:s}" : "")}{GenerateId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateId()
    {
        return ShortId.Generate(shortIdgenerationOptions);
    }
}
