/*
 * Builds identifiers from the shortid library. By default each one starts with the injected
 * clock's UTC time in the "u" format, and a caller prefix can come before that.
 */
using TordaLor.Services;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions DefaultDateTimeGenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        
        // SetCharacters is static, so every construction replaces the alphabet for all ShortId
        // calls in the process.
        ShortId.SetCharacters(
            "Iwijmb2zTnNuc6jRQgyC3ez7oqtGLPlEr5hM1OX8fBvsFW#d9KDJ0SVkx!yH$aU4p@YAZ&");
    }

    public string Next()
    {
        return NextWithTimestamp(useDateTimeGenerator: true);
    }

    public string NextWithTimestamp(bool useDateTimeGenerator)
    {
        // When the flag is false, only the generated 12-character id is returned.
        return $"{(useDateTimeGenerator ? $"{clock.UtcNow:u}" : "")}{GenerateId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }
        
    private static string GenerateId()
    {
        return ShortId.Generate(DefaultDateTimeGenerationOptions);
    }
}
