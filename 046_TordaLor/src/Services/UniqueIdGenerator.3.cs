/*
 * Builds IDs from an optional UTC timestamp taken from the injected clock, followed by a
 * 12-character shortid drawn from digits and letters, with an optional prefix in front.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;

        // Sets the shortid alphabet globally, again on each construction.
        shortid.ShortId.SetCharacters(@"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next()
    {
        return Next(true);
    }

    public string Next(bool includeTimestamp)
    {
        // The timestamp adds 12 digits, so a timestamped ID is 24 characters before any prefix.
        return $"{(includeTimestamp ? $"{clock.UtcNow:yyMMddHHmmss}" : "")}{GenerateShortId()}";
    }

    public string Next(string prefix)
    {
        return $"{prefix}{Next()}";
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(GenerationOptions);
    }
}
