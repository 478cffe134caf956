/*
 * Decorator stored as the Cooldown XML element whose tick passes straight to its child and reports
 * Success when no child is attached.
 */
using System.Threading;
using System.Xml.Serialization;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Decorators;

[XmlRoot("Cooldown")]
public class CooldownNode : DecoratorNode<CooldownNodeProperties>
{
    public override string XmlName => "Cooldown";

    /// <summary>
    /// Read from and written to the msec XML attribute, defaulting to 100.
    /// </summary>
    [XmlAttribute("msec")]
    public double CooldownDurationInMs { get; set; } = 100;

    protected override NodeStatus TickInternal(CancellationToken cancellationToken)
    {
        if (Child == null)
        {
            return NodeStatus.Success;
        }

        return Child.Tick(cancellationToken);
    }
}
