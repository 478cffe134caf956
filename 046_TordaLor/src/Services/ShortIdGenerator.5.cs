/*
 * Builds IDs from a 12-character letters-and-digits shortid value. By default the value is
 * preceded by the clock's UTC date as yyyyMMdd, and Next(prefix) puts the caller's prefix before
 * that date.
 */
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

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The alphabet is set through a static call, so it applies to the whole shortid library
        // rather than to this instance.
        ShortId.SetCharacters("ABCDEFGHJKLMNPQRSTUVWXYZ");
    }
        
    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool useDatePrefix)
    {
        var datePrefix = useDatePrefix
            ? $"{clock.UtcNow:yyyyMMdd}"
            : "";
        var idPart = ShortId.Generate(Options);
        return datePrefix + idPart;
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }
}
