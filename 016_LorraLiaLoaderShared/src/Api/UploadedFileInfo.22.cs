/*
 * Carries an uploaded file's name, URL and id as a mutable record.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo
{
  public string UploadedFileName { get; set; }
  public string Url { get; set; }
  public string Id { get; set; }
}
