/*
 * Base record for folder subscriptions; subclasses supply validity and a serialized version.
 */
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.UI.Sync.Subscriptions;

public abstract record AuraFolderSubscriptionConfig : IPoeEyeConfigVersioned
{
    [JsonIgnore]
    public abstract bool IsValid { get; }

    public abstract int Version { get; set; }
}
