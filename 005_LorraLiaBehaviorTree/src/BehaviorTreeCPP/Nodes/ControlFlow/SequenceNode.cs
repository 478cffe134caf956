/*
 * Declares the Sequence control node, read from the XML element Sequence. Its own tick throws
 * NotSupportedException, but SubTreeNode derives from it and overrides that tick with a working
 * one.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    using System;
    using System.Threading;
    using System.Xml.Serialization;
    using TordaLor.Scaffolding;

    public sealed record SequenceNodeProperties : ControlFlowNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }
    
    [XmlRoot("Sequence")]
    public class SequenceNode : ControlNode<SequenceNodeProperties>
    {
        public override string XmlName => "Sequence";

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Properties.Name} can be executed on BehaviorTree level only");
        }
    }
}
