/*
 * Declares the Parallel control node with two thresholds read from the XML attributes
 * success_count and failure_count. Ticking it directly throws NotSupportedException, and the
 * message says it runs at behavior-tree level only.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    using System;
    using System.Threading;
    using System.Xml.Serialization;
    using TordaLor.Scaffolding;

    public sealed record ParallelNodeProperties : ControlFlowNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }
    
    [XmlRoot("Parallel")]
    public class ParallelNode : ControlNode<ParallelNodeProperties>
    {
        public override string XmlName => "Parallel";

        [XmlAttribute("success_count")]
        public int SuccessCount { get; set; } = -1;
        
        [XmlAttribute("failure_count")]
        public int FailureCount { get; set; } = 1;

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Properties.Name} can be executed on BehaviorTree level only");
        }
    }
}
