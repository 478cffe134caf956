/*
 * Defines an action node, read from the XML element AlwaysFailure, whose tick returns Failure
 * every time without reading any state.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Actions
{
    using System.Threading;
    using System.Xml.Serialization;
    using TordaLor.Scaffolding;

    public sealed record AlwaysFailureNodeProperties : ActionNodePropertiesBase
    {
        public override int Version { get; set; } = 2;
    }
    
    [XmlRoot("AlwaysFailure")]
    public class AlwaysFailureNode : ActionNode<AlwaysFailureNodeProperties>
    {
        public override string XmlName => "AlwaysFailure";

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            // The cancellation token is not checked, so a cancelled tick still yields Failure.
            return NodeStatus.Failure;
        }
    }
}
