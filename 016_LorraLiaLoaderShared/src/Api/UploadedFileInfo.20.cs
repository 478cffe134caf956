using System;
using System.Diagnostics;

#nullable disable
namespace LorraLia.Loader.Shared.Api
{
  /// <summary>File upload API model.</summary>
  public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
  {
    /// <summary>
    /// Gets or sets the file name that has been uploaded by the user.
    /// </summary>
    public string UploadedFileName { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

    /// <summary>Gets or sets the URL to retrieve the file.</summary>
    public string Url { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

    /// <summary>Gets or sets the unique file identifier.</summary>
    public string Id { [DebuggerStepThrough] get; [DebuggerStepThrough] set; }

    public override string ToString() => $"File {Id} ({UploadedFileName}): {Url}";

    public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !(left == right);

    public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
    {
      // The casts send the comparison to object.Equals, which handles null on either side before
      // calling the Equals override, so this operator never recurses into itself.
      return object.Equals((object) left, (object) right);
    }

    public override int GetHashCode()
    {
      // The ordinal hash matches string ==, which is also ordinal. Records with a null Id hash to
      // 0 and compare equal.
      return this.Id != null ? StringComparer.Ordinal.GetHashCode(this.Id) : 0;
    }

    public override bool Equals(object obj) => this.Equals(obj as UploadedFileInfo);

    public bool Equals(UploadedFileInfo other)
    {
      // Only Id takes part in equality; UploadedFileName and Url are ignored.
      return other != null && this.Id == other.Id;
    }

    public UploadedFileInfo Clone()
    {
      // This is a shallow copy, which is enough here because every field is an immutable string.
      return (UploadedFileInfo) this.MemberwiseClone();
    }
  }
}
