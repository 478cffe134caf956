/*
 * Defines a leaf action with no parameters that checks its ports against its properties type and
 * then reports Success.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.Scaffolding;
using Newtonsoft.Json;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Actions
{
    
    public sealed record AlwaysSuccessNodeProperties : ActionNodePropertiesBase
    {
        public override int Version { get; set; } = 2;

        public override string ToString()
        {
            return $"{nameof(AlwaysSuccessNodeProperties)}()";
        }
    }

    [XmlRoot("AlwaysSuccess")]
    public class AlwaysSuccessNode : ActionNode<AlwaysSuccessNodeProperties>
    {
        public override string XmlName => "AlwaysSuccess";

        /// <summary>
        /// Never reports Running or Failure by return value, so a parent sees this node finish
        /// successfully within a single tick.
        /// </summary>
        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            CheckProvidedPorts(Properties.GetType());
            return NodeStatus.Success;
        }
    }
}
