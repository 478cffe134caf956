/*
 * Holds settable data records for a user's post and an uploaded file, plus shared string keys
 * naming request fields.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed record UserPost
{
    public string UserName { get; set; }

    public string Content { get; set; }
}

public sealed record UploadedFile
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
}

public static class RequestKeys
{
    /// <summary>
    /// As constants, every caller spells the "license" and "hwid" field names the same way.
    /// </summary>
    public const string LicenseKey = "license";
    public const string HwidKey = "hwid";
}
