/*
 * Builds ids from an optional UTC time-of-day stamp followed by a 12-character ShortId without
 * special characters; Next(prefix) prepends the prefix to a stamped id.
 */
using System.Globalization;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions IdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId's character pool is static, so each construction resets it for every ShortId
        // caller in the process.
        ShortId.SetCharacters("0123456789ABCDEFGHIJKLMNOPQRSTUWXYZabcdefghijklmnopqrstuwxyz_-");
    }

    public string Next()
    {
        return NextTimestamped(includeTimestamp: true);
    }

    /// <summary>
    /// At 13:05:07.1234 UTC a stamped id is "1305071234" plus 12 random characters, 22 in all;
    /// without the stamp only the 12 remain.
    /// </summary>
    public string NextTimestamped(bool includeTimestamp)
    {
        // The "HH" format gives a 24-hour clock, so stamps taken 12 hours apart differ; the
        // random part keeps ids apart.
        return (!includeTimestamp ? "" : clock.UtcNow.ToString("HHmmssffff", provider: CultureInfo.InvariantCulture)) + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(IdOptions);
    }
}
