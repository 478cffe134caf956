/*
 * Builds string identifiers from the shortid library, each with a 12-character random part of
 * letters and digits and, optionally, a UTC timestamp in front of it. The overloads all funnel
 * into NextWithTimestamp, which calls the shared random generator.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    private static readonly GenerationOptions ShortIdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The character set is set on the static ShortId class, so every new instance resets it
        // for the whole process.
        ShortId.SetCharacters("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool suffix)
    {
        // With the flag true, the output is the 12-digit yyMMddHHmmss time followed by 12 random
        // characters, 24 in total.
        return (suffix ? $"{clock.UtcNow:yyMMddHHmmss}" : "") + NextInternal();
    }

    public string Next(string prefix)
    {
        // The caller's prefix comes first, then the timestamp, then the random part.
        return prefix + Next();
    }

    private static string NextInternal()
    {
        return ShortId.Generate(ShortIdOptions);
    }
}
