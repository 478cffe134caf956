/*
 * Builds identifiers from an optional UTC timestamp, formatted with a pattern from the resources,
 * followed by a 12-character shortid value made of letters and digits without special characters.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12,
    };
    
    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static setting on ShortId, so it applies to every ShortId.Generate
        // call in the process and is set again each time this class is constructed.
        ShortId.SetCharacters(ResourceStrings.GetString(3420));
    }
    
    public string Next()
    {
        return NextWithTimestamp(true);
    }
    
    public string NextWithTimestamp(bool includeTimestamp)
    {
        var timestampPart = includeTimestamp ? clock.UtcNow.ToString(ResourceStrings.GetString(3215)) : "";
        return timestampPart + GenerateUniqueIdPart();
    }
    
    public string Next(string prefix)
    {
        // The result is the prefix, then the timestamp, then the random part.
        return prefix + Next();
    }
    
    private static string GenerateUniqueIdPart() => ShortId.Generate(GenerationOptions);
}
