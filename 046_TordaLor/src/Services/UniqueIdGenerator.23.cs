/*
 * Builds ids from an optional UTC date stamp followed by a 12-character ShortId drawn from
 * ExtendedDigits. Next and Next(prefix) always include the date.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed partial class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };
    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters changes ShortId's shared static alphabet, so each construction resets it
        // for every caller.
        ShortId.SetCharacters(ExtendedDigits);
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool useDate)
    {
        // The format gives day, full month name and four-digit year in the current culture.
        var date = useDate ? $"{clock.UtcNow:ddMMMMyyyy}" : "";
        return date + Generate();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Generate()
    {
        return ShortId.Generate(Options);
    }
}
