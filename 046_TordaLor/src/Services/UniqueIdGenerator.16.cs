/*
 * Builds IDs from an optional UTC timestamp, read from the injected clock, followed by a
 * 12-character ShortId made of lowercase letters and digits. Next(prefix) puts a prefix in front
 * of a timestamped ID.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The ShortId alphabet is a static, library-wide setting, so every constructor call sets
        // it again for all callers.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyz0123456789");
    }

    public string Next()
    {
        return Next(withDateTime: true);
    }

    public string Next(bool withDateTime)
    {
        var dateTimePart = !withDateTime ? "" : $"{clock.UtcNow:yyyy_MM_ddTHH_mm_ss}";
        return $"{dateTimePart}{NextId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    /// <summary>
    /// Special characters are off and numbers are on, so generated IDs stay within the alphabet set
    /// in the constructor.
    /// </summary>
    private static readonly GenerationOptions Options = new GenerationOptions {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

    private static string NextId()
    {
        return ShortId.Generate(Options);
    }
}
