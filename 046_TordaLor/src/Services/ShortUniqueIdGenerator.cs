/*
 * Builds string ids whose 12-character random part comes from shortid. By default the id is
 * prefixed with the injected clock's UTC time formatted as yyyyMMdd_HHmmss.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions generationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // This alphabet leaves out i, l and o and their capitals. It is set on shortid's static
        // state, so it affects every ShortId caller in the process.
        ShortId.SetCharacters("0123456789abcdefghjkmnpqrstuvwxyzABCDEFGHJKMNPQRSTUVWXYZ");
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool prependDateTime)
    {
        var prependStr = !prependDateTime ? "" : $"{clock.UtcNow:yyyyMMdd_HHmmss}";

        return prependStr + Generate();
    }
    public string Next(string prependValue)
    {
        return prependValue + Next();
    }

    private static string Generate()
    {
        return ShortId.Generate(generationOptions);
    }
}
