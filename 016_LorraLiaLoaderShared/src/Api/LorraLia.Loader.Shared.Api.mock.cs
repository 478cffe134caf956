/*
 * Plain data holders for a user's comment and an uploaded file's name, URL and id, plus the
 * license and hwid parameter key strings.
 */
namespace LorraLia.Loader.Shared.Api {
  public sealed class UserComment {
    public string UserName { get; set; }
    public string Content { get; set; }
  }
  public sealed class UploadedFile {
    public string UploadedFileName { get; set; }
    public string Url { get; set; }
    public string Id { get; set; }
  }
  public static class AuthParameterNames {
    public const string LicenseName = "license";
    public const string HwidName = "hwid";
  }
}
