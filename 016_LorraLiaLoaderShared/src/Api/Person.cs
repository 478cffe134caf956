/*
 * Plain data records passed between the loader client and server: an authentication request and
 * its response, plus smaller requests carrying credentials, content or a single id. They are
 * mutable records with settable properties, and no member validates anything, so null strings or
 * an empty Guid pass through unchanged.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace LorraLia.Loader.Shared.Api {
  #region Messages
  /// <summary>
  /// Client authentication request
  /// </summary>
  public sealed record AuthRequest
  {
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    public Guid ApplicationInstanceId { get; set; }
  }

  /// <summary>
  /// Authentication response
  /// </summary>
  public sealed record AuthResponse
  {
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Record equality compares this dictionary by reference, not by content, so two responses
    /// holding equal but separate maps are not equal.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
  }

  public sealed record CredentialsRequest
  {
    public string Username { get; set; }

    public string PasswordHash { get; set; }
  }

  public sealed record ContentRequest
  {
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }
  }

  public sealed record IdRequest
  {
    public string Id { get; set; }
  }
  #endregion
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
