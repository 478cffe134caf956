/*
 * Maps the MouseMoveToWaypoint XML element to an action node that carries one position attribute.
 */
using System.Collections.Immutable;
using System.Numerics;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Exceptions;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Scaffolding;
using JetBrains.Annotations;
using TordaLor.Native;

namespace LorraLia.BehaviorTree.ExtendedNodes.Actions
{
    [XmlRoot("MouseMoveToWaypoint")]
    public class MouseMoveToWaypointActionNode : ActionNode
    {
        /// <summary>
        /// Read from pos_normalized and stored as raw expression text; nothing in this class parses
        /// or range-checks it.
        /// </summary>
        [XmlAttribute(AttributeName = "pos_normalized")]
        public string LocationExpression { get; set; }
    }
}
