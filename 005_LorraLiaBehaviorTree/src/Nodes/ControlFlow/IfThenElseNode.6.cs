/*
 * Sealed control-flow node typed by IfThenElseNodeProperties, whose XmlName is its class name.
 */
using System.Reactive.Linq;
using DynamicData;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

public sealed class IfThenElseNode : ControlFlowNode<IfThenElseNodeProperties>
{
    public override string XmlName => nameof(IfThenElseNode);
}
