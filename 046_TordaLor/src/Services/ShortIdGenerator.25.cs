/*
 * Builds unique string ids from the shortid library: by default a UTC timestamp from the injected
 * clock, then a 12-character id without special characters, optionally with a caller prefix.
 */
using TordaLor.Scaffolding;


#nullable disable
namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
  private static readonly shortid.Configuration.GenerationOptions GenerationOptions = new shortid.Configuration.GenerationOptions()
  {
    UseSpecialCharacters = false,
    UseNumbers = true,
    Length = 12
  };
  private readonly IClock clock;

  public ShortIdGenerator(IClock clock)
  {
    this.clock = clock;
    // SetCharacters is static on the library, so constructing any generator changes the character
    // set for every ShortId call in the process.
    shortid.ShortId.SetCharacters(StringLookup.GetString(41477));
  }

  public string Next()
  {
    return this.NextWithTimestamp(true);
  }

  public string NextWithTimestamp(bool includeTimestamp)
  {
    // Passing false returns only the random part; passing true puts the clock's UtcNow, formatted
    // as a string, in front of it.
    return (includeTimestamp ? this.clock.UtcNow.ToString(StringLookup.GetString(44670)) : "") + GenerateId();
  }

  /// <summary>
  /// The result is prefix, then timestamp, then the 12-character id.
  /// </summary>
  public string Next(string prefix) => prefix + this.Next();

  private static string GenerateId()
  {
    return shortid.ShortId.Generate(GenerationOptions);
  }
}
