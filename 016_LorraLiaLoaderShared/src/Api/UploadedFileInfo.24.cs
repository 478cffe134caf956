/*
 * Holds an uploaded file's name, URL and id, with value equality over those three strings and a
 * copy method.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
{
  public string UploadedFileName { get; set; } = "";
  public string Url { get; set; } = "";
  public string Id { get; set; } = "";

  public override string ToString()
  {
    return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
  }

  public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
  {
    // object.Equals(left, right) treats two nulls as equal and a single null as unequal, otherwise
    // calling the virtual Equals.
    return !Equals(left, right);
  }

  public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
  {
    return Equals(left, right);
  }

  public override int GetHashCode()
  {
    // The hash uses all three settable properties, so changing one while the instance is a
    // dictionary key or set entry makes it unfindable.
    return HashCode.Combine(UploadedFileName, Url, Id);
  }

  public override bool Equals(object obj)
  {
    return obj is UploadedFileInfo other && Equals(other);
  }

  public bool Equals(UploadedFileInfo other)
  {
    if (ReferenceEquals(null, other))
    {
      return false;
    }

    if (ReferenceEquals(this, other))
    {
      return true;
    }

    // String == compares ordinally and case-sensitively.
    return UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
  }

  public UploadedFileInfo Copy()
  {
    return new UploadedFileInfo
    {
      UploadedFileName = UploadedFileName,
      Url = Url,
      Id = Id
    };
  }
}
