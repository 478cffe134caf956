/*
 * Builds string ids with the shortid library: by default a UTC timestamp in yyMMddHHmmssfff form
 * followed by 12 random letters and digits, optionally after a caller-given prefix.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12
    };
    
    private readonly IClock clock;
    
    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The alphabet is set on the static ShortId class, so each construction changes it for
        // every shortid user in the process.
        shortid.ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
    }
    
    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool addTimestampPrefix)
    {
        return (addTimestampPrefix ? $"{clock.UtcNow:yyMMddHHmmssfff}" : "") + NextRaw();
    }
    
    public string Next(string prefix)
    {
        return prefix + Next();
    }
    
    private static string NextRaw()
    {
        return ShortId.Generate(Options);
    }
}
