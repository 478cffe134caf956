/*
 * Share metadata extended with two aura property arrays, Content and PackedContent.
 */
namespace LorraLia.Shared.Sharing;

using LorraLia.Shared;
using TordaLor.Modularity;

[PoeConfigMetadata]
public sealed record ShareInfo : ShareInfoMetadata
{
    public IAuraProperties[] Content { get; init; }

    public IAuraProperties[] PackedContent { get; init; }
}
