/*
 * Builds string IDs from a 12-character short id, by default prefixed with the clock's UTC time
 * formatted to minute precision and optionally with a caller prefix.
 */
namespace TordaLor.Services;

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    private static readonly shortid.Configuration.GenerationOptions Options = new()
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(
        IClock clock
    )
    {
        this.clock = clock;
        // Sets the alphabet globally for the shortid library on every construction, limiting it to
        // digits and lowercase letters.
        shortid.ShortId.SetCharacters(
            $"0123456789{'a'}{'b'}{'c'}{'d'}{'e'}{'f'}{'g'}{'h'}{'i'}{'j'}{'k'}{'l'}{'m'}{'n'}{'o'}{'p'}{'q'}{'r'}{'s'}{'t'}{'u'}{'v'}{'w'}{'x'}{'y'}{'z'}");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        string prefix;
        if (includeTimestamp == false)
            prefix = "";
        else
            prefix = $"{clock.UtcNow:yyyyMMddHHmm}";
        return prefix + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // The caller's prefix comes before the timestamp.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(Options);
    }
}
