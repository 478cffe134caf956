/*
 * Builds identifiers from an optional UTC timestamp followed by a 12-character random suffix from
 * the shortid library, drawn from letters, digits, underscore and hyphen.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions shortIdOptions = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The shortid alphabet is process-wide and is set again each time a generator is
        // constructed.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_-");
    }

    public string Next() => BuildId(true);

    public string BuildId(bool prependTime)
    {
        // The "s" format gives year-month-dayThh:mm:ss, so prefixed ids sort by second but not
        // within the same second.
        var timePrepend = !prependTime
            ? ""
            : $"{clock.UtcNow:s}";

        return Invariant($"{timePrepend}{NextSortableIdSuffix()}");
    }

    /// <summary>
    /// The seed is prepended verbatim, before the timestamp.
    /// </summary>
    public string Next(string seed) => seed + Next();

    private static string NextSortableIdSuffix() => ShortId.Generate(shortIdOptions);
}
