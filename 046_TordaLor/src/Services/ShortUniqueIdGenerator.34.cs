/*
 * Produces ids of 12 lowercase letters and digits through the shortid library. By default each id
 * is prefixed with the clock's UTC time in the form yyyy-MM-ddTHH-mm-ss_, so ids order by creation
 * second.
 */
namespace TordaLor.Services;

internal sealed class ShortUniqueIdGenerator : IUniqueIdGenerator
{
    private readonly IClock clock;
    
    public ShortUniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
	    
	    // Sets the library's alphabet globally, once on each construction.
	    shortid.ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool addDatePrefix)
    {
	    var prefix = addDatePrefix ? $"{clock.UtcNow:yyyy-MM-dd'T'HH-mm-ss'_'}" : "";
	    return prefix + Generate();
    }

    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string Generate()
    {
	    return shortid.ShortId.Generate(generateOptions);
    }

    private static readonly shortid.Configuration.GenerationOptions generateOptions = new()
    {
	    UseSpecialCharacters = false,
	    UseNumbers = true,
	    Length = 12,
    };
}
