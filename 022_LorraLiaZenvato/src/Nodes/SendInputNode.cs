using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared;

namespace LorraLia.Zenvato.Nodes;

/// <summary>
/// Base of the behavior-tree action nodes that send input. OwnConfiguration is the node's current settings: loading
/// replaces it, saving hands out a copy of it with the node's own members (name, position, enabled) written in.
/// </summary>
public abstract class SendInputNode<TProperties> : ActionNode<TProperties>
    where TProperties : SendInputNodeProperties, new()
{
    protected TProperties OwnConfiguration { get; private set; } = new();

    protected override void LoadProperties(IAuraProperties source)
    {
        OwnConfiguration = (TProperties)source;
        base.LoadProperties(source);
    }

    protected override IAuraProperties SaveProperties()
    {
        var result = (TProperties)(((SendInputNodeProperties)OwnConfiguration) with { });
        VisitSave(result);
        return result;
    }
}
