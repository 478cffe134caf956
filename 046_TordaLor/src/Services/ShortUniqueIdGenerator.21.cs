using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions GenerationOptions;

    static ShortUniqueIdGenerator()
    {
        GenerationOptions = new GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
    }

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
            
        // Sets the shared alphabet of the static ShortId, so it affects every caller in the
        // process, not just this instance.
        ShortId.SetCharacters("abcdefgijkmnopqrstwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_");
    }

    public string Next()
    {
        // Next always includes the timestamp; Next(prefix) puts the caller's prefix before it.
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // "hh" is the 12-hour clock with no AM/PM, so morning and afternoon times share the same
        // prefix.
        var prefix = (includeTimestamp ? $"{clock.UtcNow:yyyyMMddhhmmssfff}" : "");
        return prefix + NextKeyInternal();
    }
        
    public string Next(string prefix)
    {
        return prefix + Next();
    }
        
    private static string NextKeyInternal()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
