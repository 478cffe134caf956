/*
 * Builds unique identifiers: an optional UTC timestamp from the injected clock, followed by a
 * 12-character random id from the shortid library. The id uses letters and numbers only. The
 * constructor replaces shortid's character set, which is static state shared by every caller in
 * the process.
 */
using System;
using System.Runtime.CompilerServices;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
  private readonly IClock clock;
  private static readonly GenerationOptions Options = new GenerationOptions() { UseSpecialCharacters = false, UseNumbers = true, Length = 12 };

  public ShortIdGenerator(IClock clock)
  {
    this.clock = clock;
    // Runs on each construction, so every new instance overwrites the global alphabet that all
    // shortid callers use.
    ShortId.SetCharacters(ResourceStrings.GetString(3280));
  }

  public string Next() => this.NextWithTimestamp(true);

  public string NextWithTimestamp(bool includeTimestamp)
  {
    string str;
    if (!includeTimestamp)
    {
      str = "";
    }
    else
    {
      DateTime utcNow = this.clock.UtcNow;
      DefaultInterpolatedStringHandler interpolatedStringHandler = new DefaultInterpolatedStringHandler(0, 1);
      // The timestamp text's form comes entirely from the format string read from ResourceStrings.
      interpolatedStringHandler.AppendFormatted<DateTime>(utcNow, ResourceStrings.GetString(121));
      str = interpolatedStringHandler.ToStringAndClear();
    }
    return str + ShortIdGenerator.GenerateShortId();
  }

  /// <summary>
  /// The prefix goes in front of the timestamp, giving prefix + timestamp + random id.
  /// </summary>
  public string Next(string prefix) => prefix + this.Next();

  private static string GenerateShortId() => ShortId.Generate(ShortIdGenerator.Options);
}
