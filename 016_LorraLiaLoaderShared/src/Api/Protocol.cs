namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// These properties are settable, so the generated value equality and hash code change when a field
/// changes; avoid mutating instances used as dictionary or set keys.
/// </summary>
public sealed record LoginRequest
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }

    public string ClientVersion { get; set; }

    public string UserIp { get; set; }

    public string MachineName { get; set; }

    public string EnvironmentInfo { get; set; }

    public Guid ApplicationInstanceId { get; set; }
}

public sealed record LicenseResponse
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// Record equality compares this dictionary by reference, not by its entries, so two replies
    /// holding identical keys in separate dictionaries are unequal.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}

public sealed record Credentials
{
    public string Username { get; set; }

    public string PasswordHash { get; set; }
}

public sealed record ClientReport
{
    public string Username { get; set; }

    public string ClientVersion { get; set; }

    public string Content { get; set; }
}

public sealed record ItemId
{
    public string Id { get; set; }
}
