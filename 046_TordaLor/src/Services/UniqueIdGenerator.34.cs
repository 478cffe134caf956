/*
 * Builds identifiers from a 12-character short id made of letters and digits. By default the id is
 * preceded by the clock's current UTC time in a fixed format, and a caller may also add its own
 * prefix in front.
 */
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock systemClock)
    {
        clock = systemClock;
        // The character set is stored on the static ShortId generator, so each new instance sets
        // it again for the whole process.
        ShortId.SetCharacters(StringTable.GetString(2088));
    }

    public string Next()
    {
        return NextWithOptionalTimestamp(true);
    }

    public string NextWithOptionalTimestamp(bool appendTimestamp)
    {
        var str = appendTimestamp ? clock.UtcNow.ToString(StringTable.GetString(3973)) : "";
        return str + GenerateShortId();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return ShortId.Generate(Options);
    }
}
