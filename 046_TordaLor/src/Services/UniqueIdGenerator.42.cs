/*
 * Builds string ids from an optional UTC minute stamp (yyyyMMddHHmm) from the injected clock,
 * followed by a 12-character random ShortId, optionally with a prefix.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions IdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId's alphabet is static, process-wide state, so each new instance resets it for
        // every ShortId caller.
        ShortId.SetCharacters("qwertyuiopasdfghjklzxcvbnm1234567890-_WERTYUPASDFGHJKLZXCVBNM");
    }

    public string Next() { return GenerateId(true); }

    public string GenerateId(bool includeTimestamp)
    {
        return $"{(includeTimestamp ? clock.UtcNow.ToString("yyyyMMddHHmm") : "")}{GenerateShortId()}";
    }

    public string Next(string prefix) { return prefix + Next(); }

    private static string GenerateShortId() { return ShortId.Generate(IdOptions); }
}
