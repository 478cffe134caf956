/*
 * Base contract for aura settings: versioned, with a settable id and an array of bindings.
 */
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Model;
using TordaLor.Modularity;

namespace LorraLia.Shared;

public interface IAuraProperties : IPoeEyeConfigVersioned, ICanSetId
{
    public const string SyncPrefix = "SYNCED";

    AuraBindingProperties[] Bindings { get; set; }
}
