/*
 * Holds the name, URL and id of an uploaded file and compares instances by value, field by field,
 * so equal records match in hash-based collections and under ==.
 */
using System;
namespace LorraLia.Loader.Shared.Api {

  public sealed class UploadedFile : IEquatable<UploadedFile>
  {

    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }

    /// <summary>
    /// Null on the left equals only null; otherwise Equals handles a null right side.
    /// </summary>
    public static bool operator ==(UploadedFile left, UploadedFile right) { return (left is null ? right is null : left.Equals(right)); }

    public static bool operator !=(UploadedFile left, UploadedFile right) { return !(left == right); }

    public override int GetHashCode() { unchecked {
        // Seeded with 1. Null and empty fields both skip the XOR, so they hash alike.
        int hash = 1;
        if (!string.IsNullOrEmpty(UploadedFileName)) hash ^= UploadedFileName.GetHashCode();
        if (!string.IsNullOrEmpty(Url)) hash ^= Url.GetHashCode();
        if (!string.IsNullOrEmpty(Id)) hash ^= Id.GetHashCode();
        return hash;
    } }

    public override bool Equals(object other) { return Equals(other as UploadedFile); }
    public bool Equals(UploadedFile other) {
        if (ReferenceEquals(other, null)) return false;
        if (ReferenceEquals(other, this)) return true;
        if (UploadedFileName != other.UploadedFileName) return false;
        if (Url != other.Url) return false;
        if (Id != other.Id) return false;
        return true;
    }
  }

}
