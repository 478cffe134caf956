/*
 * Shared base of every node. It holds the serialized attributes (name and enabled) and captures
 * unmapped child XML raw. It also keeps runtime state out of serialization: status, error,
 * identity, parent and root links, and a blackboard. Each derived node implements TickInternal,
 * which takes a cancellation token and returns a NodeStatus.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Numerics;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Exceptions;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Scaffolding;
using LorraLia.BehaviorTree.Scaffolding;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Exceptions;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes
{
    public abstract class NodeBase : DisposableReactiveObjectWithLogger, IBehaviorTreeSerializable
    {
        /// <summary>
        /// Each concrete node supplies its tick logic here. It is protected, so code outside the
        /// hierarchy cannot call it directly.
        /// </summary>
        protected abstract NodeStatus TickInternal(CancellationToken cancellationToken);

        [XmlIgnore]
        public Vector2 Position { get; set; }

        /// <summary>
        /// XmlAnyElement collects every child element that the serializer cannot map onto a
        /// property, so nested nodes arrive here as raw XElements. It is hidden from debuggers,
        /// editors and property grids.
        /// </summary>
        [XmlAnyElement]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public XElement[] ChildrenXml { get; set; }

        /// <summary>
        /// Keyed by BehaviorTreeNodeId, whose equality ignores case, so ids such as "Move" and
        /// "MOVE" land on the same key.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public ISourceCacheEx<NodeBase, BehaviorTreeNodeId> Children { get; }

        [XmlIgnore]
        [JsonIgnore]
        public IObservableListEx<NodeBase> ChildrenAsList { get; }

        [XmlIgnore]
        public NodeStatus? Status { get; }

        [XmlIgnore]
        public DateTime? LastTickTimestamp { get; }

        /// <summary>
        /// Defaults to true, so an element without an enabled attribute loads as enabled.
        /// </summary>
        [XmlAttribute(AttributeName = "enabled")]
        public bool IsEnabled { get; set; } = true;

        [XmlIgnore]
        [JsonIgnore]
        public bool IsBusy { get; }

        [XmlIgnore]
        [JsonIgnore]
        public string ShortDescription { get; protected set; }
        
        [XmlIgnore]
        [JsonIgnore]
        public Exception Error { get; }

        [XmlIgnore]
        [JsonIgnore]
        public bool IsReferenceNode { get; protected init; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public string XmlName { get; }
        
        /// <summary>
        /// Not serialized; equality follows BehaviorTreeNodeId's case-insensitive rule.
        /// </summary>
        [XmlIgnore]
        public BehaviorTreeNodeId Id { get; }

        [XmlIgnore]
        [JsonIgnore]
        public NodeBase Parent { get; }

        [XmlIgnore]
        [JsonIgnore]
        public NodeBase Root { get; }
        
        /// <summary>
        /// Each node starts with its own new blackboard, which the public setter can replace, for
        /// example to share one instance.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BehaviorTreeBlackboard Blackboard { get; set; } = new();
    }
}
