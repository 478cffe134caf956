/*
 * Holds data-only types for a chat message and an uploaded file, plus constant request field
 * names, with no logic or shared state.
 */
#pragma warning disable CS0612, CS1591, CS3021, IDE1006
namespace LorraLia.Loader.Shared.Api {

  #region Messages
  public sealed class UserMessage
  {
    public string UserName { get; set; }

    public string Content { get; set; }
  }

  public sealed class UploadedFile
  {
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
  }
  #endregion

  #region Static variables
  /// <summary>
  /// Keeping these names as constants puts the spelling of request fields in one place.
  /// </summary>
  public static class RequestKeys
  {
    public const string LicenseKey = "license";
    public const string HwidKey = "hwid";
  }
  #endregion
}
