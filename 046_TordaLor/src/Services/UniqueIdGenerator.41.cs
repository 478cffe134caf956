/*
 * Builds string ids from an optional UTC date prefix in yyMMdd form followed by a 12-character
 * ShortId. The ShortId uses only digits and lowercase letters. With the date, an id is 6 + 12 = 18
 * characters. The prefix overload always includes the date.
 */
using System.Collections.Concurrent;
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
        // SetCharacters is static in the ShortId library, so this alphabet applies to every
        // ShortId call in the process, not only to this instance.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }
    public string Next()
    {
        return Next(true);
    }

    public string Next(bool withTimestamp)
    {
        var timestamp = withTimestamp ? $"{clock.UtcNow:yyMMdd}" : ""; 
        return timestamp + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(GenerationOptions); 
    }
}
