/*
 * One sealed class implements the node lookup, XML serialization and registration interfaces
 * together, so a single object answers all three roles. It exposes one shared static instance and
 * a map from node types to node names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Attributes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Exceptions;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Scaffolding;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Scripting.Metadata.BehaviorTree.Nodes;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    public sealed class BehaviorTreeNodeRepository : DisposableReactiveObjectWithLogger, 
        IBehaviorTreeNodeRepository,
        IBehaviorTreeNodeSerializer,
        IBehaviorTreeNodeRegistrator
    {
        /// <summary>
        /// Created once when the type is initialized, so every caller that uses Instance shares the
        /// same object and the same KnownNodes map.
        /// </summary>
        public static BehaviorTreeNodeRepository Instance { get; } = new BehaviorTreeNodeRepository();

        /// <summary>
        /// Maps each node CLR type to its node name. It has only a getter, so the map object itself
        /// cannot be replaced from outside.
        /// </summary>
        public IDictionary<Type, string> KnownNodes { get; }
    }
}
