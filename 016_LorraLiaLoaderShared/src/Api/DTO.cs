/*
 * Upload request and response records plus two constant field-name strings for license data, with
 * RestEase PropertyName attributes giving most properties explicit lowercase names.
 */
using System;
using System.Collections.Immutable;
using LorraLia.Loader.Shared;
using PropertyNameAttribute = RestEase.PropertyNameAttribute;

namespace LorraLia.Loader.Shared.Api;

public sealed record UploadRequest : IEquatable<UploadRequest>
{
    [PropertyName("username")] public string UserName { get; set; }

    /// <summary>
    /// Unlike the other properties here, Content has no PropertyName attribute, so any name mapping
    /// is left to the default.
    /// </summary>
    public string Content { get; set; }
}

public sealed record UploadResponse : IEquatable<UploadResponse>
{
    [PropertyName("uploadedFileName")]
    public string UploadedFileName { get; set; }

    [PropertyName("url")]
    public string Url { get; set; }

    [PropertyName("id")]
    public string Id { get; set; }
}

public static class LicenseFieldNames
{
    public const string License = "license";

    public const string HardwareId = "hwid";
}
