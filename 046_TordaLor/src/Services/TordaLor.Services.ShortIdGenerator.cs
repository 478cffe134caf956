/*
 * Produces 12-character ids from the shortid library with numbers but no special characters,
 * optionally preceded by the clock's UTC time and a caller prefix.
 */
namespace TordaLor.Services;

using shortid;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly Configuration.GenerationOptions Options = new()
    {
        UseSpecialCharacters = false, 
        UseNumbers = true, 
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId is static, so this character set applies process-wide and is set again by each
        // new instance.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_~+0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // Format "s" gives a sortable time such as yyyy-MM-ddTHH:mm:ss, with no separator before
        // the random part.
        var time = includeTimestamp ? $"{clock.UtcNow:s}" : "";
        return time + Next_Impl();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Next_Impl()
    {
        return ShortId.Generate(Options);
    }
}
