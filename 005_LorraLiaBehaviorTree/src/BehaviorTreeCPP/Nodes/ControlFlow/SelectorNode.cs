/*
 * Declares the Selector control node, read from the XML element Selector. Ticking this node
 * directly throws NotSupportedException naming it, and the message says it runs at behavior-tree
 * level only.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    using System;
    using System.Threading;
    using System.Xml.Serialization;
    using TordaLor.Scaffolding;

    public sealed record SelectorNodeProperties : ControlFlowNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }

    [XmlRoot("Selector")]
    public class SelectorNode : ControlNode<SelectorNodeProperties>
    {
        public override string XmlName => "Selector";

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Properties.Name} can be executed on BehaviorTree level only");
        }
    }
}
