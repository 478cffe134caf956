namespace LorraLia.Loader.Shared.Api
{
  using System;
  using System.Collections.Generic;

  public sealed class LoginRequest : IEquatable<LoginRequest>
  {
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    public Guid ApplicationInstanceId { get; set; }

    /// <summary>
    /// The password hash is left out of the text form.
    /// </summary>
    public override string ToString() =>
      $"{{ Username: {Username}, ClientVersion: {ClientVersion}, UserIp: {UserIp}, MachineName: {MachineName}, EnvironmentInfo: {EnvironmentInfo}, ApplicationInstanceId: {ApplicationInstanceId} }}";

    public static bool operator !=(LoginRequest left, LoginRequest right) => !(left == right);

    /// <summary>
    /// Two nulls are equal; a null and an instance are not.
    /// </summary>
    public static bool operator ==(LoginRequest left, LoginRequest right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

    /// <summary>
    /// Takes in every field that Equals compares, so equal requests hash alike.
    /// </summary>
    public override int GetHashCode() =>
      HashCode.Combine(Username, PasswordHash, ClientVersion, UserIp, MachineName, EnvironmentInfo, ApplicationInstanceId);

    public override bool Equals(object other) => Equals(other as LoginRequest);

    public bool Equals(LoginRequest other) =>
      !ReferenceEquals(other, null) &&
      Username == other.Username &&
      PasswordHash == other.PasswordHash &&
      ClientVersion == other.ClientVersion &&
      UserIp == other.UserIp &&
      MachineName == other.MachineName &&
      EnvironmentInfo == other.EnvironmentInfo &&
      ApplicationInstanceId == other.ApplicationInstanceId;
  }

  public sealed class LoginResponse : IEquatable<LoginResponse>
  {
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Starts as an empty dictionary, so a new response never holds a null map unless one is set.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Prints only the number of assembly keys, not the keys, and leaves out the license and the
    /// token.
    /// </summary>
    public override string ToString() =>
      $"{{ ServerVersion: {ServerVersion}, AssemblyKeyByName: {AssemblyKeyByName?.Count ?? 0} item(s) }}";

    public static bool operator !=(LoginResponse left, LoginResponse right) => !(left == right);

    public static bool operator ==(LoginResponse left, LoginResponse right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

    /// <summary>
    /// Hashes only the dictionary's count, since its contents have no stable order; equal responses
    /// still hash alike.
    /// </summary>
    public override int GetHashCode() =>
      HashCode.Combine(ServerVersion, License, Token, AssemblyKeyByName?.Count ?? 0);

    public override bool Equals(object other) => Equals(other as LoginResponse);

    public bool Equals(LoginResponse other) =>
      !ReferenceEquals(other, null) &&
      Equals(ServerVersion, other.ServerVersion) &&
      License == other.License &&
      Token == other.Token &&
      DictionaryEquals(AssemblyKeyByName, other.AssemblyKeyByName);

    /// <summary>
    /// Compares the two maps by keys and values, ignoring their order. Two nulls count as equal,
    /// one null does not.
    /// </summary>
    private static bool DictionaryEquals(IDictionary<string, string> left, IDictionary<string, string> right)
    {
      if (ReferenceEquals(left, right))
      {
        return true;
      }

      // Equal counts plus every left key found in the right with the same value means both maps
      // hold the same pairs.
      if (left == null || right == null || left.Count != right.Count)
      {
        return false;
      }

      foreach (var pair in left)
      {
        if (!right.TryGetValue(pair.Key, out var value) || value != pair.Value)
        {
          return false;
        }
      }

      return true;
    }
  }

  public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
  {
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    /// <summary>
    /// Only the username is printed; the password hash stays out of logs.
    /// </summary>
    public override string ToString() => $"{{ Username: {Username} }}";

    public static bool operator !=(CredentialsRequest left, CredentialsRequest right) => !(left == right);

    public static bool operator ==(CredentialsRequest left, CredentialsRequest right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

    public override int GetHashCode() => HashCode.Combine(Username, PasswordHash);

    public override bool Equals(object other) => Equals(other as CredentialsRequest);

    public bool Equals(CredentialsRequest other) =>
      !ReferenceEquals(other, null) &&
      Username == other.Username &&
      PasswordHash == other.PasswordHash;
  }

  public sealed class ContentRequest : IEquatable<ContentRequest>
  {
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }

    public override string ToString() =>
      $"{{ Username: {Username}, ClientVersion: {ClientVersion}, Content: {Content} }}";

    public static bool operator !=(ContentRequest left, ContentRequest right) => !(left == right);

    public static bool operator ==(ContentRequest left, ContentRequest right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

    public override int GetHashCode() => HashCode.Combine(Username, ClientVersion, Content);

    public override bool Equals(object other) => Equals(other as ContentRequest);

    public bool Equals(ContentRequest other) =>
      !ReferenceEquals(other, null) &&
      Username == other.Username &&
      ClientVersion == other.ClientVersion &&
      Content == other.Content;
  }

  public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
  {
    public string Id { get; set; }

    public override string ToString() => $"{{ Id: {Id} }}";

    public static bool operator !=(IdentifierRequest left, IdentifierRequest right) => !(left == right);

    public static bool operator ==(IdentifierRequest left, IdentifierRequest right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

    /// <summary>
    /// A null Id hashes to zero, in line with Equals treating two null Ids as equal.
    /// </summary>
    public override int GetHashCode() => Id?.GetHashCode() ?? 0;

    public override bool Equals(object other) => Equals(other as IdentifierRequest);

    public bool Equals(IdentifierRequest other) =>
      !ReferenceEquals(other, null) &&
      Id == other.Id;
  }
}
