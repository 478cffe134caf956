/*
 * Builds ids from an optional UTC time-of-day stamp followed by a 12-character shortid.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // This sets the shortid alphabet for the whole process, again each time an instance is
        // built.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }
    
    public string Next()
    {
        return NextTimestamped(true);
    }

    public string NextTimestamped(bool includeTimestamp)
    {
        // At 13:45:07.25 UTC the stamp is "13450725"; it has centisecond resolution and repeats
        // each day.
        var timestamp = includeTimestamp ? $"{clock.UtcNow:HHmmssff}" : "";
        return timestamp + Id();
    }

    /// <inheritdoc />
    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Id()
    {
        return ShortId.Generate(Options);
    }
}
