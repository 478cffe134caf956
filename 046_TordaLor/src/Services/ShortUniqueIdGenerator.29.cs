using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;

    /// <summary>
    ///   Initializes a new %UniqueIdGenerator% instance.
    /// </summary>
    /// <param name="clock">An instance of <see cref="IClock" /></param>
    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the alphabet globally for all ShortId users in the process, on every construction.
        ShortId.SetCharacters(@"0123456789-~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ'!().|");
    }

    /// <summary>
    ///   Generates next unique id string.
    /// </summary>
    /// <returns></returns>
    public string Next()
    {
        return NextWithTimestamp(true);
    }

    /// <summary>
    ///   Generates next unique id string.
    /// </summary>
    /// <param name="useDate">if set to %true% then the generated value will contain date</param>
    /// <returns></returns>
    public string NextWithTimestamp(bool useDate)
    {
        // Uses the current culture for the month name, for example "05Mar2024-", so the prefix
        // text depends on the thread culture.
        return (useDate ? clock.UtcNow.ToString(@"ddMMMyyyy-") : "") + GenerateShortId();
    }

    /// <summary>
    ///   Generates next unique id string.
    /// </summary>
    /// <param name="baseName">if specified then it will be used as a generated value prefix</param>
    /// <returns></returns>
    public string Next(string baseName)
    {
        // The date prefix always sits between baseName and the random part.
        return baseName + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }

    /// <summary>
    /// Twelve characters with numbers and no special characters are drawn from the alphabet set in
    /// the constructor.
    /// </summary>
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };
}
