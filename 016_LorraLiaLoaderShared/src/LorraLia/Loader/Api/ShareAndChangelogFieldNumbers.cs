/*
 * Holds integer field-number constants for four sealed share and changelog classes, numbered from
 * 1 within each class.
 */
namespace LorraLia.Loader.Api;

/// <summary>
/// The nq specifier makes the debugger show the ToString result without surrounding quotes.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class ShareAccessInfo
{
    public const int ShareIdFieldNumber = 1;
    public const int ShareKeyFieldNumber = 2;
    public const int RevisionFieldNumber = 3;
}

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class ShareRevision
{
    public const int ShareIdFieldNumber = 1;
    /// <summary>
    /// Numbers are per class, so Revision is 2 here but 3 in ShareAccessInfo.
    /// </summary>
    public const int RevisionFieldNumber = 2;
}

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class VersionChangelog
{
    public const int FromVersionFieldNumber = 1;
    public const int ToVersionFieldNumber = 2;
    public const int FormatFieldNumber = 3;
}

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class ChangelogList
{
    public const int ChangesFieldNumber = 1;
}
