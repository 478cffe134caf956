using System;
using DynamicData;
using LorraLia.Shared;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

public class ParallelNode : ControlFlowNode<ParallelNodeProperties>
{
    /// <summary>
    /// Saved under the class name, so renaming the class changes the stored element.
    /// </summary>
    public override string XmlName => nameof(ParallelNode);
}

public sealed record ParallelNodeProperties : ControlFlowNodePropertiesBase
{
    public override int Version { get; set; }
}
