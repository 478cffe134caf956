/*
 * Builds string IDs from a random 12-character shortid part, prefixed by default with the clock's
 * UTC time. Callers may drop the prefix or put their own pattern in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions DefaultShortIdGenerationOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
    
    private readonly IClock clock;

    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // This sets a static alphabet, so every construction resets it for all ShortId calls in
        // the process.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz@ABCDEFGHIJKLMNOPQRSTUVWXYZ_");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool useTimestampPrefix)
    {
        // The month pattern M is not zero-padded, so the prefix is 13 or 14 characters and a full
        // ID is 25 or 26.
        var timestampPrefix = useTimestampPrefix ? $"{clock.UtcNow:yyMddHHmmssff}" : string.Empty;
        return $"{timestampPrefix}{ShortId.Generate(DefaultShortIdGenerationOptions)}";
    }
        
    public string Next(string pattern)
    {
        return $"{pattern}{Next()}";
    }
}
