using System;
using System.Collections.Generic;

#pragma warning disable 0414, 0169, 0618, 1591

namespace LorraLia.Loader.Shared.Api
{
  /// <summary>
  /// This compares by value over all three string properties. All three start as empty strings
  /// rather than null.
  /// </summary>
  public sealed class UploadedFile : global::System.IEquatable<UploadedFile>
  {
    /// <summary>Field for uploadedFileName</summary>
    public string UploadedFileName { get; set; } = "";

    /// <summary>Field for url</summary>
    public string Url { get; set; } = "";

    /// <summary>Field for id</summary>
    public string Id { get; set; } = "";

    /// <summary>Returns a string that represents the current object.</summary>
    public override string ToString()
    {
      // Fields are not escaped, so quotes inside a name or URL make the text invalid JSON. Treat
      // this as a readable dump only.
      return $"{{ \"uploadedFileName\": \"{UploadedFileName}\", \"url\": \"{Url}\", \"id\": \"{Id}\" }}";
    }

    /// <summary>Compares two messages for equality</summary>
    public static bool operator ==(UploadedFile left, UploadedFile right)
    {
      if (object.ReferenceEquals(left, right))
      {
        return true;
      }
      if ((left is null) || (right is null))
      {
        return false;
      }
      return left.Equals(right);
    }

    /// <summary>Compares two messages for inequality</summary>
    public static bool operator !=(UploadedFile left, UploadedFile right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Gets the hash code of the object by XOR'ing all its non-empty fields.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 1;
      // XOR is order-independent, so two files whose name and URL values are swapped get the same
      // hash. Equals still tells them apart. A null property throws here.
      if (UploadedFileName.Length != 0) hash ^= global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(UploadedFileName);
      if (Url.Length != 0) hash ^= global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Url);
      if (Id.Length != 0) hash ^= global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Id);
      return hash;
    }

    /// <summary>
    /// Compares this object to the specified object.
    /// </summary>
    /// <param name="other">object to which to compare</param>
    /// <returns>Flag indicating whether the objects are equal</returns>
    public override bool Equals(object other) => Equals(other as UploadedFile);

    /// <summary>
    /// Determines whether the specific message is equal to the current object.
    /// </summary>
    /// <param name="other">Message to compare to the current message.</param>
    public bool Equals(UploadedFile other)
    {
      // Equals(object) reaches this method with null when the argument is not an UploadedFile, so
      // a wrong type compares unequal.
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      if (ReferenceEquals(other, this))
      {
        return true;
      }
      if (UploadedFileName != other.UploadedFileName) return false;
      if (Url != other.Url) return false;
      if (Id != other.Id) return false;
      return true;
    }

    /// <summary>
    /// Creates a deep clone of this object.
    /// </summary>
    /// <returns>A deep clone of this object.</returns>
    public UploadedFile Clone()
    {
      // Any property added later must be copied here and also included in Equals and GetHashCode.
      UploadedFile clone = new UploadedFile();
      clone.UploadedFileName = UploadedFileName;
      clone.Url = Url;
      clone.Id = Id;
      return clone;
    }

  }

}
