/*
 * Predicate contract that decides whether an aura tree node passes.
 */
using DynamicData;
using LorraLia.Shared;

namespace LorraLia.UI.AuraTree.ViewModels;

public interface INodeFilter<TItem, TKey>
    where TItem : class
{
    Func<Node<TItem, TKey>, bool> Filter { get; }
}
