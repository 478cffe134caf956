/*
 * Builds unique string ids from 12 lowercase-alphanumeric characters drawn from the shortid
 * library, optionally preceded by a UTC timestamp read from the injected clock.
 */
using shortid.Configuration;
using ShortId = shortid.ShortId;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Static call on ShortId, repeated on every construction.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    private readonly IClock clock;

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool useDate)
    {
        // The format gives 14 digits, so Next returns 26 characters: 14 timestamp digits followed
        // by 12 generated ones.
        var datePrefix = useDate ? $"{clock.UtcNow:yyyyMMddHHmmss}" : "";
        var id = GenerateId();

        return $"{datePrefix}{id}";
    }

    public string Next(string prefix)
    {
        // The prefix is added in front of the timestamped id, so the result has the prefix length
        // plus 26 characters.
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
