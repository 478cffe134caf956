/*
 * Integer field numbers for three share records: full share details, a share key entry and a share
 * revision. The classes hold only constants, and each set runs from 1 upward without gaps.
 */
using System.Diagnostics;

namespace LorraLia.Loader.Api;

/// <summary>
/// The nq specifier makes the debugger show the ToString result without quotes.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class ShareDataDetails
{
    public const int ShareIdFieldNumber = 1;
    public const int UserNameFieldNumber = 2;
    public const int ClientVersionFieldNumber = 3;
    public const int IsPrivateFieldNumber = 4;
    public const int ViewsCountFieldNumber = 5;
    public const int ContentFieldNumber = 6;
    public const int UploadTimestampFieldNumber = 7;
    public const int RevisionFieldNumber = 8;
    public const int ListingStatusFieldNumber = 9;
    public const int PrivacyStatusFieldNumber = 10;
    public const int ShareNameFieldNumber = 11;
    public const int DescriptionFieldNumber = 12;
    public const int UserTagsFieldNumber = 13;
    public const int GameTagsFieldNumber = 14;
    public const int PackConfigJsonFieldNumber = 15;
    public const int SystemTagsFieldNumber = 16;
    public const int PackedContentFieldNumber = 17;
}

[DebuggerDisplay("{ToString(),nq}")]
public sealed class ShareKeyEntry
{
    public const int ShareIdFieldNumber = 1;
    public const int ShareKeyFieldNumber = 2;
    /// <summary>
    /// Revision is 3 here, 8 in ShareDataDetails and 2 in ShareRevisionInfo, so each number only
    /// has meaning within its own class.
    /// </summary>
    public const int RevisionFieldNumber = 3;
    public const int DownloadPolicyFieldNumber = 4;
}

[DebuggerDisplay("{ToString(),nq}")]
public sealed class ShareRevisionInfo
{
    public const int ShareIdFieldNumber = 1;
    public const int RevisionFieldNumber = 2;
}
