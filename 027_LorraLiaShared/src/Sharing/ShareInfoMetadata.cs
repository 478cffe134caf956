/*
 * Describes a published share apart from its content: where and by whom it was shared, its size,
 * views, revision, visibility, tags and pack configuration. All properties are init-only, so an
 * instance is changed by making a copy with a with-expression.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.Shared.Sharing;

[PoeConfigMetadata]
public record ShareInfoMetadata
{
    public Uri ShareUri { get; init; }

    public AuraShareId ShareId { get; init; }

    public string UserName { get; init; }

    //Size of all content byte[]
    public long ContentLength { get; init; }

    public Version ClientVersion { get; init; }

    public long ViewsCount { get; init; }

    public DateTimeOffset UploadTimestamp { get; init; }

    public long Revision { get; init; }

    public bool IsPrivate { get; init; }

    public string Description { get; init; }

    public string ShareName { get; init; }

    public string[] UserTags { get; init; }

    public string[] GameTags { get; init; }

    public string[] SystemTags { get; init; }

    public PackAurasConfig PackConfig { get; init; }
}
