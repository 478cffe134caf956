/*
 * Decorator stored as the ForceFailure XML element that turns a child's Success into Failure and
 * passes other statuses through.
 */
using System.Threading;
using System.Xml.Serialization;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Decorators;

[XmlRoot("ForceFailure")]
public class ForceFailureNode : DecoratorNode<ForceFailureNodeProperties>
{
    public override string XmlName => "ForceFailure";

    protected override NodeStatus TickInternal(CancellationToken cancellationToken)
    {
        var childStatus = Child?.Tick(cancellationToken) ?? NodeStatus.Success;
        // With no child, the ?? yields Success, so a childless node returns Failure.
        return childStatus == NodeStatus.Success ? NodeStatus.Failure : childStatus;
    }
}
