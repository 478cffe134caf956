/*
 * Builds identifiers from an optional UTC timestamp followed by a 12-character code from the
 * shortid library that contains only letters and digits.
 */
using TordaLor.Logging;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;
internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        ShortId.SetCharacters("qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890");
    }

    public string Next()
    {
        return NextTimestampedId(true);
    }

    public string NextTimestampedId(bool useTimestampPrefix)
    {
        // The format gives 22 characters: 8 date digits, a literal T, 6 time digits and 7 fraction
        // digits. Next() therefore returns 34 characters, plus any prefix.
        var timestampPart = !useTimestampPrefix ? "" : $"{clock.UtcNow:yyyyMMddTHHmmssfffffff}";
        return timestampPart+ GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }
    
    private static string GenerateId()
    {
        return ShortId.Generate(options: options);
    }
}
