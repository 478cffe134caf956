/*
 * Decorator node typed by TimeoutNodeProperties, with a settable DurationInMs and its class name
 * as XmlName.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

public class TimeoutNode : DecoratorNode<TimeoutNodeProperties>
{
    public override string XmlName => nameof(TimeoutNode);

    public double DurationInMs { get; set; }
}
