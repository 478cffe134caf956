/*
 * Record of an uploaded file's name, URL and id; none starts null.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo
{
    public String UploadedFileName { get; set; } = "";
    public String Url { get; set; } = "";
    public String Id { get; set; } = "";
}
