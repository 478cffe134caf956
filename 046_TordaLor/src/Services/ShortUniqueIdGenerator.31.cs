/*
 * Builds ids from an optional UTC timestamp followed by a 12-character random shortid string, with
 * an optional caller prefix in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseSpecialCharacters = false, 
        UseNumbers = true, 
        Length = 12
    };
        
    private readonly IClock clock;

    public ShortUniqueIdGenerator(
        IClock clock)
    {
        this.clock = clock;
        // Replaces the shortid library's static character set, so every later ShortId.Generate
        // call in the process uses it.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }
        
    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool withTimeStamp)
    {
        // This format gives 21 digits, so Next("job") returns "job" followed by 21 digits and 12
        // random characters.
        string timestamp = withTimeStamp ? $"{clock.UtcNow:yyyyMMddHHmmssfffffff}" : "";
        string random = GenerateShortId();
        return $"{timestamp}{random}";
    }
        
    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
