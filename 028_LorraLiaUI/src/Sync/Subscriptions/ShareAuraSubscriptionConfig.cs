/*
 * Subscription that refers to a shared pack by ShareId and has a download policy. It is valid
 * whenever ShareId is non-null, a flag kept out of JSON.
 */
using LorraLia.Loader.Api;
using LorraLia.Shared.Sharing;
using Newtonsoft.Json;
using TordaLor.Modularity;
using TordaLor.Prism;

namespace LorraLia.UI.Sync.Subscriptions;

public sealed record ShareAuraSubscriptionConfig() : AuraFolderSubscriptionConfig
{
    public AuraShareId ShareId { get; set; }
    
    public ShareDataPackDownloadPolicy DownloadPolicy { get; set; } = ShareDataPackDownloadPolicy.Default;

    [JsonIgnore]
    public override bool IsValid => ShareId != null;

    public override int Version { get; set; }
}
