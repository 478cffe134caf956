/*
 * Defines the contract each behavior tree node offers to the editor and the runtime. It covers its
 * position in the tree, its children as a keyed cache and as a list, its parent and root links,
 * and its enabled and busy flags. It also holds its last status and error, and its tick and reset
 * operations.
 */
using System;
using System.Numerics;
using System.Threading;
using System.Xml.Serialization;
using DynamicData;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Scaffolding;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using TordaLor.Scaffolding;


namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public interface INodeBase : IAuraObject, IBehaviorTreeSerializable, ICanSetName
    {
        Vector2 Position { get; set; }
        IObservableCache<INodeBase, BehaviorTreeNodeId> Children { get; }
        IObservableListEx<INodeBase> ChildrenAsList { get; }
        NodeStatus? Status { get; }
        DateTime? LastTickTimestamp { get; }
        bool IsEnabled { get; set; }
        bool IsBusy { get; }
        string ShortDescription { get; }
        BehaviorTreeNodeId NodeId { get; }
        Exception Error { get; }
        string XmlName { get; }
        public INodeBase Parent { get; set; }
        INodeBase Root { get; }
        BehaviorTreeBlackboard Blackboard { get; set; }
        void ResetStatus();
        NodeStatus Tick(CancellationToken cancellationToken);
        void Reset();
    }
    
    /// <summary>
    /// Result of a tick, where Running means the node has not finished yet.
    /// </summary>
    public enum NodeStatus
    {
        Success,
        Failure,
        Running
    }
}
