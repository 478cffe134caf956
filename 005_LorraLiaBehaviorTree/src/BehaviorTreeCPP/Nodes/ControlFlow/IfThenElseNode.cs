/*
 * Declares the IfThenElse control node, read from the XML element of that name, with version-2
 * properties. Its own tick throws NotSupportedException naming the node, and the message says it
 * runs at behavior-tree level only.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    using System;
    using System.Threading;
    using System.Xml.Serialization;
    using TordaLor.Scaffolding;

    public sealed record IfThenElseNodeProperties : ControlFlowNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }
    
    [XmlRoot("IfThenElse")]
    public class IfThenElseNode : ControlNode<IfThenElseNodeProperties>
    {
        public override string XmlName => "IfThenElse";

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Properties.Name} can be executed on BehaviorTree level only");
        }
    }
}
