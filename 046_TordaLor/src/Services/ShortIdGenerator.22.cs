/*
 * Builds string IDs from the shortid library: a 12-character letters-and-digits ID, optionally
 * preceded by the injected clock's UTC time in a fixed format.
 */
namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions IdOptions;

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is a static call, so each new instance resets the alphabet used by every
        // ShortId caller in the process.
        shortid.ShortId.SetCharacters(StringDecryptor.GetTableString(27207));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // When includeTimestamp is false, the result is just the 12-character ID.
        return (includeTimestamp ? clock.UtcNow.ToString(StringDecryptor.GetTableString(26097)) : string.Empty) + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // Combines the prefix with the timestamped form.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(IdOptions);
    }

    static ShortIdGenerator()
    {
        IdOptions = new global::shortid.Configuration.GenerationOptions
        {
            UseSpecialCharacters = false,
            UseNumbers = true,
            Length = 12
        };
    }
}
