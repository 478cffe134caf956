/*
 * Holds a user name and message content, with equality by value. ==, Equals and GetHashCode
 * compare both strings through the default comparer, so separate instances with equal strings
 * match.
 */
namespace LorraLia.Loader.Shared.Api;

public sealed class UserMessage : System.IEquatable<UserMessage>
{
	public string UserName { get; set; } = default!;
	public string Content { get; set; } = default!;

  public override string ToString()
  {
    var r = new System.Text.StringBuilder();
    r.Append("UserMessage");
    r.Append(" { ");
    r.Append("UserName = "); r.Append(UserName); r.Append(", ");
    r.Append("Content = "); r.Append(Content); r.Append(", ");
    // The result ends with ", }", as in "UserMessage { UserName = a, Content = b, }".
    r.Append('}');
    return r.ToString();
  }
  
  public static bool operator ==(UserMessage left, UserMessage right) => System.Collections.Generic.EqualityComparer<LorraLia.Loader.Shared.Api.UserMessage>.Default.Equals(left, right);
  
  public static bool operator !=(UserMessage left, UserMessage right) => !(left == right);
  
  public override int GetHashCode()
  {
    // The UserName hash is scaled and the Content hash is added; null strings count as 0, so an
    // unset instance hashes to 0.
    return System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(UserName) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Content);
  }
  
  public override bool Equals(object obj) => this.Equals(obj as LorraLia.Loader.Shared.Api.UserMessage);
  
  public bool Equals(LorraLia.Loader.Shared.Api.UserMessage other)
  {
    // The null check runs through the overloaded != operator, which settles null without
    // re-entering this method.
    return
      other != null &&
      System.Collections.Generic.EqualityComparer<string>.Default.Equals(UserName, other.UserName) &&
      System.Collections.Generic.EqualityComparer<string>.Default.Equals(Content, other.Content);
  }
  
  /// <summary>Creates a new instance of <see cref="UserMessage"/>, copying values from an existing one.</summary>
  public LorraLia.Loader.Shared.Api.UserMessage Clone()
  {
    return new LorraLia.Loader.Shared.Api.UserMessage {
      UserName = UserName
      , Content = Content
    };
  }
}
