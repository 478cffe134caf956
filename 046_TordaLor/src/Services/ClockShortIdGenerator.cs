/*
 * Builds ID strings from an optional UTC timestamp in the sortable "s" format followed by a
 * 12-character random short ID made of digits and capital letters. The person overload only puts
 * the given text in front.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ClockShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers =  true,
        Length = 12
    };

    private readonly IClock clock;

    public ClockShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // ShortId.SetCharacters is static, so building any instance replaces the alphabet for
        // every ShortId caller in the process.
        ShortId.SetCharacters("0123456789QWERTYUIOPASDFGHJKLZXCVBNM");
    }

    public string Next() => NextWithTimestamp(true);

    public string NextWithTimestamp(bool useTime)
    {
        var timeComponent = useTime ? $"{clock.UtcNow:s}" : "";
        return timeComponent + GenerateShortId();
    }
        
    public string Next(string person) => $"{person}{Next()}";

    private static string GenerateShortId() => ShortId.Generate(Options);
}
