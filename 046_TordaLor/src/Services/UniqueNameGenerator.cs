/*
 * Builds identifiers from an optional UTC timestamp, taken from the injected clock and formatted
 * yyyyMMdd_HHmmss_fff, followed directly by a 12-character ShortId of digits and letters.
 */
#nullable enable

using shortid;

using shortid.Configuration;



namespace TordaLor.Services;



internal sealed class UniqueNameGenerator : IUniqueIdGenerator

{

private static readonly GenerationOptions Options = new GenerationOptions

{

UseSpecialCharacters = false,

UseNumbers = true,

Length = 12,

};



private readonly IClock clock;



public UniqueNameGenerator(IClock clock)

{

this.clock = clock;

// Sets ShortId's static alphabet, which affects every later ShortId call, not only this instance.
ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");

}



public string Next()

{

return NextWithTimestamp(true);

}



public string NextWithTimestamp(bool includeTimestamp)

{

return (includeTimestamp ? $"{clock.UtcNow:yyyyMMdd_HHmmss_fff}" : "") + Guts();

}



public string Next(string prefix)

{

// No separator is added between the prefix and the id.
return prefix + Next();

}



private static string Guts()

{

return ShortId.Generate(Options);

}

}
