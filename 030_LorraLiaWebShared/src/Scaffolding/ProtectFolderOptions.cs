namespace LorraLia.Web.Shared.Scaffolding;

/// <summary>
/// Realm, host, path and roles describe one protected folder; all are optional.
/// </summary>
public sealed record ProtectFolderOptions
{
    /// <summary>Basic Realm for folder</summary>
    public string? Realm { get; set; }

    /// <summary>Host</summary>
    public string? Host { get; set; }

    /// <summary>Path (e.g. <code>/expert-strategies</code>)</summary>
    public string? Path { get; set; }

    /// <summary>Roles</summary>
    public string[]? Roles { get; set; }
}
