/*
 * Wraps a read-only predicate that decides, for each tree node, whether it passes.
 */
using System;
using JetBrains.Annotations;
using PropertyBinder;
using TordaLor.Scaffolding;
using DynamicData;

namespace LorraLia.UI.AuraTree.ViewModels;

public class NodeFilter<TItem, TKey> : INodeFilter<TItem, TKey> where TItem : class
{
    public Func<Node<TItem, TKey>, bool> Filter { get; }
}
