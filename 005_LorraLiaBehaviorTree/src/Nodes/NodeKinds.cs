using LorraLia.Shared;

namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// A node with typed properties.
/// </summary>
public interface INode<TProperties> : INode, IAuraObject<TProperties>
    where TProperties : class
{
}

/// <summary>
/// A node that ticks its children and decides which of them run.
/// </summary>
public interface IControlFlowNode : INode
{
}

/// <summary>
/// A node that changes how its single child runs or what it reports.
/// </summary>
public interface IDecoratorNode : INode
{
}

/// <summary>
/// A leaf node that does work.
/// </summary>
public interface IActionNode : INode
{
}

/// <summary>
/// A leaf node that checks something.
/// </summary>
public interface IConditionNode : INode
{
}

/// <summary>
/// A node of a macro, run to its end in one tick.
/// </summary>
public interface IMacroNode : INode
{
}
