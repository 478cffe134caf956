namespace LorraLia.Loader.Shared.Api;

public sealed record UserPayload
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

/// <summary>
/// Loader and server share these field names, so changing either value breaks requests between
/// mismatched builds.
/// </summary>
public static class RequestFieldNames
{
    public const string LckLicense= "license";
    public const string LckHWID = "hwid";
}
