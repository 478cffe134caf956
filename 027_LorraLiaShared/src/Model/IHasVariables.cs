/*
 * Adds a hierarchical cache of AuraVariable, keyed by string, to the keyed indexer.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Model;

public interface IHasVariables : IDisposableReactiveObject, ICanSetVariables
{
    IHierarchicalSourceCache<AuraVariable, string> Variables { get; }
}
