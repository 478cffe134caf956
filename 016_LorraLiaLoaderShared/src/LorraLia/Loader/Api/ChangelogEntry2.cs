/*
 * Holds fixed numeric identifiers 1 to 5 for a changelog entry's version, content, release date,
 * format and language name.
 */
namespace LorraLia.Loader.Api {
  [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class ChangelogEntry2 {
    public const int VersionFieldNumber = 1;
    public const int ContentFieldNumber = 2;
    public const int ReleaseDateFieldNumber = 3;
    public const int FormatFieldNumber = 4;
    public const int TwoLetterISOLanguageNameFieldNumber = 5;
  }
}
