/*
 * Generates short random identifiers, by default prefixed with the clock's current UTC time.
 * Random parts use the shortid library with twelve characters, numbers on and special characters
 * off.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options =
        new()
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId.SetCharacters changes the shortid alphabet for the whole process, and every new
        // instance sets it again.
        ShortId.SetCharacters(StringResources.bcffcerufo(8886));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        string text = includeTimestamp
            ? clock.UtcNow.ToString(StringResources.bcffcerufo(8944))
            : "";
        // Without a timestamp, the result is only the random 12-character part.
        return text + GenerateId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(Options);
    }
}
