using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;
using System.Text;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    /// <summary>
    /// Ids are 12 characters of letters and digits with no special characters.
    /// </summary>
    private static readonly GenerationOptions Options = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Sets the shortid alphabet for the whole process, and does so again on every
        // construction.
        ShortId.SetCharacters("8HOzVwyVtMJN3hQEFUB4pGA9lXiTaY1qCPW7DI6SfdmnusYr");
    }

    /// <summary>
    /// Next is expected to be unique and be used as some sort of Identity
    /// </summary>
    public string Next()
    {
        return NextWithTimestamp(includeDateTimePrefix: true);
    }

    public string NextWithTimestamp(bool includeDateTimePrefix)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (includeDateTimePrefix)
        {
            // The HH specifier is the 24-hour clock, so the prefix does not repeat within a day.
            // Uniqueness rests on the random part.
            stringBuilder = stringBuilder.Append($"{clock.UtcNow:yyyyMMdd_HHmm}_");
        }
        return stringBuilder + GenerateId();
    }

    public string Next(string name)
    {
        // The name is added in front with no separator.
        return name + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(Options);
    }
}
