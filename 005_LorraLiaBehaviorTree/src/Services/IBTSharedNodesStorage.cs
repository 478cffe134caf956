/*
 * Add returns an IDisposable; SharedNodes exposes the stored nodes as an observable list.
 */
using System;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Services;

public interface IBTSharedNodesStorage
{
    IDisposable Add(INode node);

    IObservableList<INode> SharedNodes { get; }
}
