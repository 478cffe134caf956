/*
 * Defines a tree's variable store, readable through IVariablesAccessor, by enumerating
 * AuraVariable items, or through a hierarchical cache keyed by string.
 */
using System.Collections;
using System.Collections.Generic;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public interface IBehaviorTreeBlackboard : IVariablesAccessor, IEnumerable<AuraVariable>
{
    IHierarchicalSourceCache<AuraVariable, string> Variables { get; }
}
