/*
 * Builds unique id strings from a 12-character random short id made of letters and digits. It can
 * put the current UTC year and month, as four digits, in front, and can also put a caller-supplied
 * namespace in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
        
    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Restores the library-wide default character set; this affects ShortId globally, not just
        // this instance.
        ShortId.Reset();
    }

    private static readonly GenerationOptions ShortIdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The yyMM format gives four digits, so with the timestamp the result is 16 characters and
        // without it 12.
        return $"{(includeTimestamp ? $"{clock.UtcNow:yyMM}" : string.Empty)}{NextShortId()}";
    }

    public string Next(string namespacePrefix)
    {
        // The prefix is prepended verbatim with no separator, and this path always includes the
        // timestamp.
        return $"{namespacePrefix}{Next()}";
    }
        
    private static string NextShortId()
    {
        return ShortId.Generate(ShortIdOptions);
    }
}
