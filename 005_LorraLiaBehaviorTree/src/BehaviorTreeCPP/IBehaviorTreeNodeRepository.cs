/*
 * Contract for mapping between node names and node types. KnownNodes holds the type-to-name pairs,
 * CreateNode builds a node from a name, and GetNodeName returns the name for a type.
 */
using System;
using System.Collections.Generic;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    public interface IBehaviorTreeNodeRepository
    {
        [NotNull] 
        IDictionary<Type, string> KnownNodes { get; }
        
        NodeBase CreateNode(string nodeName);

        string GetNodeName([NotNull] Type nodeType);
    }
}
