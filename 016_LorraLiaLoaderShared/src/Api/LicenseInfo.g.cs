namespace LorraLia.Loader.Shared.Api {

  public sealed record UserContent
  {
    public string UserName { get; set; }

    public string Content { get; set; }
  }

  public sealed record UploadedFileInfo
  {
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
  }
}
