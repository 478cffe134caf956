/*
 * Produces 12-character letter-and-digit ids from the shortid library. By default it prefixes them
 * with the current UTC time from the injected clock, and can optionally add a caller-supplied
 * prefix.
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
        // ShortId.SetCharacters is a static call, so each construction resets the alphabet for
        // every ShortId user in the process.
        ShortId.SetCharacters("qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890");
    }

    public string Next()
    {
        return NextTimestamped(true);
    }

    public string NextTimestamped(bool includeTimestamp)
    {
        // The timestamp runs year to second, hyphen-separated, and is joined directly to the id,
        // giving 19 + 12 = 31 characters.
        var timestamp = includeTimestamp ? $"{clock.UtcNow:yyyy-MM-dd-HH-mm-ss}" : string.Empty;
        return $"{timestamp}{Guid()}";
    }

    public string Next(string prefix)
    {
        // The prefix goes before the timestamp.
        return prefix + Next();
    }

    private static string Guid() => ShortId.Generate(generationOptions);
}
