/*
 * Builds unique string ids by putting a UTC timestamp from the injected clock in front of a
 * 12-character random id made of lowercase letters and digits.
 */
using shortid;
using shortid.Configuration;
namespace TordaLor.Services;
internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions IdConfiguration = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12,
    };

    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The alphabet is set through a static call, so it governs all ShortId generation in the
        // process.
        ShortId.SetCharacters("0123456789abcdefghjkmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextTimestamped(true);
    }

    public string NextTimestamped(bool withTimestarmp)
    {
        // The prefix is 23 characters long, so a timestamped id has 35.
        return (withTimestarmp ? $"{clock.UtcNow:yyyyMMdd_HHmmss_fffffff}" : "") + Generate();
    }

    [Obsolete]
    public string Next(string prefix)
    {
        return prefix + Next();
    }
    private static string Generate()
    {
        return ShortId.Generate(IdConfiguration);
    }
}
