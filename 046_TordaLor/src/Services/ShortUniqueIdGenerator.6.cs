/*
 * Makes 12-character random IDs with the shortid library from the alphabet set in the constructor,
 * with no special characters. The result can carry a UTC timestamp from the injected clock in
 * front, and Next(prefix) adds a caller prefix in front of that.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;
        
    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId.SetCharacters is static, so each construction sets the alphabet for every
        // ShortId caller in the process.
        ShortId.SetCharacters("0123456789BCDFGHJKMNPQRSTVWXYZ_");
    }
        
    public string Next()
    {
        return CreateId(true);
    }
        
    public string CreateId(bool logSequence)
    {
        // With logSequence true the 14-character month-day_hour-minute-second stamp comes first,
        // giving 26 characters before any prefix.
        return $"{(logSequence ? $"{clock.UtcNow:MM-dd'_'HH-mm-ss}" : "")}{Generate()}";
    }
        
    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string Generate()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
