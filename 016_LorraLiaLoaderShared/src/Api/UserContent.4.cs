/*
 * Sealed record pairing a user name with content; equality compares both strings.
 */
namespace LorraLia.Loader.Shared.Api {
  public sealed record UserContent {
    public string UserName { get; set; }

    public string Content { get; set; }
  }
}
