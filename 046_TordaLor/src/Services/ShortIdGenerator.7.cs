/*
 * Builds unique string ids by drawing twelve-character, letters-and-digits ids from the shortid
 * library, optionally preceded by the current UTC date from the injected clock or by a
 * caller-supplied prefix.
 */
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12
    };
    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // The alphabet is set on the static ShortId, so it applies to every ShortId caller in the
        // process and is set again each time a generator is constructed.
        ShortId.SetCharacters("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
    }

    public string Next() => NextWithTimestamp(true);

    /// <summary>
    /// With the prefix enabled, the id is an eight-digit yyyyMMdd UTC date followed by the
    /// generated id.
    /// </summary>
    public string NextWithTimestamp(bool addDatePrefix) => (addDatePrefix ? $"{clock.UtcNow:yyyyMMdd}" : "") + Generate();

    public string Next(string prefix) => prefix + Next();

    private static string Generate() => ShortId.Generate(GenerationOptions);
}
