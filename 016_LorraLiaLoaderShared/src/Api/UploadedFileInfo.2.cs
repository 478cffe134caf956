/*
 * Holds an uploaded file's name, URL and id, with equality by value. Equals, the == operator and
 * GetHashCode all compare the same three strings with the default string comparer, so separate
 * instances holding equal strings count as equal.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed class UploadedFileInfo : System.IEquatable<UploadedFileInfo>
{
	public string UploadedFileName { get; set; } = default!;
	public string Url { get; set; } = default!;
	public string Id { get; set; } = default!;

  public override string ToString()
  {
    var r = new System.Text.StringBuilder();
    r.Append("UploadedFileInfo");
    r.Append(" { ");
    r.Append("UploadedFileName = "); r.Append(UploadedFileName); r.Append(", ");
    r.Append("Url = "); r.Append(Url); r.Append(", ");
    r.Append("Id = "); r.Append(Id); r.Append(", ");
    // The output keeps a trailing separator, as in "UploadedFileInfo { UploadedFileName = a, Url =
    // b, Id = c, }".
    r.Append('}');
    return r.ToString();
  }
  
  /// <summary>
  /// The default comparer settles null operands itself, so null == null is true and a null left
  /// side never calls Equals.
  /// </summary>
  public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right) => System.Collections.Generic.EqualityComparer<LorraLia.Loader.Shared.Api.UploadedFileInfo>.Default.Equals(left, right);
  
  public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !(left == right);
  
  public override int GetHashCode()
  {
    // Null strings hash to 0 through the default comparer, so a fresh instance with all properties
    // null hashes to 0.
    return System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(UploadedFileName) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Url) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Id);
  }
  
  public override bool Equals(object obj) => this.Equals(obj as LorraLia.Loader.Shared.Api.UploadedFileInfo);
  
  public bool Equals(LorraLia.Loader.Shared.Api.UploadedFileInfo other)
  {
    // "other != null" goes through the overloaded operator, which answers a null case without
    // calling back into this method.
    return
      other != null &&
      System.Collections.Generic.EqualityComparer<string>.Default.Equals(UploadedFileName, other.UploadedFileName) &&
      System.Collections.Generic.EqualityComparer<string>.Default.Equals(Url, other.Url) &&
      System.Collections.Generic.EqualityComparer<string>.Default.Equals(Id, other.Id);
  }
  
  /// <summary>Creates a new instance of <see cref="UploadedFileInfo"/>, copying values from an existing one.</summary>
  public LorraLia.Loader.Shared.Api.UploadedFileInfo Clone()
  {
    // Strings are immutable, so copying the references leaves the clone independent of this
    // instance.
    return new LorraLia.Loader.Shared.Api.UploadedFileInfo {
      UploadedFileName = UploadedFileName
      , Url = Url
      , Id = Id
    };
  }
}
