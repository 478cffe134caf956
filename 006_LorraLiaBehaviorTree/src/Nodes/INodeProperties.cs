/*
 * Contract for a node's persisted settings: versioned config with an id, a name, an enabled flag
 * and children stored as typed config metadata.
 */
using System.Collections.Generic;
using TordaLor.Modularity;
namespace LorraLia.BehaviorTree.Nodes;

public interface INodeProperties : LorraLia.Shared.IAuraProperties, IPoeEyeConfigVersioned, IPoeEyeConfig, IHasVersion, LorraLia.Shared.ICanSetId, LorraLia.Shared.IHasId, LorraLia.Shared.IHasTypedId<string>
{
    string Name { get; set; }
    bool IsEnabled { get; set; }
    IList<PoeConfigMetadata<LorraLia.Shared.IAuraProperties>> Children { get; set; }
}
