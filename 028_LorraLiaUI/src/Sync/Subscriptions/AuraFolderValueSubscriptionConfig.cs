/*
 * Subscription carrying an aura tree inline; valid only when that tree is present and valid.
 */
using LorraLia.UI.Prism.Modularity;
using TordaLor.Modularity;

namespace LorraLia.UI.Sync.Subscriptions;

public sealed record AuraFolderValueSubscriptionConfig() : AuraFolderSubscriptionConfig
{
    public AuraTreeConfig AuraTree { get; set; }
    
    public override bool IsValid => AuraTree?.IsValid == true;

    public override int Version { get; set; }
}
