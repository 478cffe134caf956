/*
 * Describes an uploaded file; two instances are equal when name, URL and id all match.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed record UploadedFileInfo : IEquatable<UploadedFileInfo>
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
}
