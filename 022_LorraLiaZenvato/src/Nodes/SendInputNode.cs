using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.Zenvato.Nodes;

/// <summary>
/// Base of the nodes that send input. OwnConfiguration is the node's current settings: loading replaces it, saving
/// hands out a copy of it.
/// </summary>
public abstract class SendInputNode<TProperties> : AuraObjectBase<TProperties>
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
        return ((SendInputNodeProperties)OwnConfiguration) with { };
    }
}
