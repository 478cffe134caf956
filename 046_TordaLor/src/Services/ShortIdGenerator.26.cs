/*
 * Builds string ids from an optional caller prefix, an optional UTC timestamp from the injected
 * clock and a 12-character part from the shortid library. Next always includes the timestamp,
 * while BuildId lets the caller leave it out.
 */
namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    private static readonly shortid.Configuration.GenerationOptions options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        shortid.ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return BuildId(true);
    }

    public string BuildId(bool useTimestamp)
    {
        // The yyyyMMddHHmmss format gives 14 digits ahead of the generated part.
        var timestamp = !useTimestamp ? "" : $"{clock.UtcNow:yyyyMMddHHmmss}";
        return $"{timestamp}{NextInternal()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string NextInternal()
    {
        return shortid.ShortId.Generate(options);
    }
}
