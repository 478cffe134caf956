/*
 * Serializable settings for syncing a target folder with a subscription. IsValid is kept out of
 * JSON and requires a non-blank TargetFolderPath and a subscription that reports itself valid.
 * PrepareFolderSyncConfig saves a copy without BaseTreeContainer.
 */
using LorraLia.Shared.Sharing;
using LorraLia.UI.Sync.Subscriptions;
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.UI.Sync;

public record AuraFolderSyncProperties : IPoeEyeConfigVersioned
{
    public string TargetFolderPath { get; set; }

    public IDictionary<string, string> MappingById { get; set; } = new Dictionary<string, string>();
    
    public bool IsLocalClone { get; set; }
    
    public ShareInfoMetadata LocalMetadata { get; set; }

    public BinaryResourceRef BaseTreeContainer { get; set; }
    
    public AuraFolderSubscriptionConfig SubscriptionConfig { get; set; }
        
    [JsonIgnore]
    public bool IsValid => !string.IsNullOrWhiteSpace(TargetFolderPath) && SubscriptionConfig?.IsValid == true;

    public int Version { get; set; }
}
