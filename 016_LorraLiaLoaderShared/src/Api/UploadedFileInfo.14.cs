/*
 * Holds an uploaded file's name, URL and id as a mutable value object whose equality, hash and
 * copy all use exactly those three strings, so distinct instances with equal fields compare equal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
namespace LorraLia.Loader.Shared.Api
{
public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo> {
    public string UploadedFileName { get; set; }
    
    public string Url { get; set; }

    public string Id { get; set; }

    public override string ToString() => $"UploadResponse, UploadedFileName: {UploadedFileName}, Url: {Url}, Id: {Id}";

    public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !Equals(left, right);

    public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right) => Equals(left, right);

    /// <summary>
    /// Folds the three field hashes with multiply-by-397 and XOR, wrapping on overflow; a null
    /// field adds 0. The hash changes whenever a property is set, so an instance used as a key
    /// should not be changed.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            var hashCode = UploadedFileName != null ? UploadedFileName.GetHashCode() : 0;
            hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is UploadedFileInfo other && Equals(other);

    /// <summary>
    /// string.Equals compares ordinally and treats two nulls as equal.
    /// </summary>
    public bool Equals(UploadedFileInfo other) => ReferenceEquals(this, other) || !ReferenceEquals(other, null) && string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url) && string.Equals(Id, other.Id);

    /// <summary>
    /// Gives a new instance whose later property changes don't affect this one.
    /// </summary>
    public UploadedFileInfo CopyUploadedFileInfo() {
        return new UploadedFileInfo
        {
            UploadedFileName = UploadedFileName,
            Url = Url,
            Id = Id,
        };
    }

}

}
