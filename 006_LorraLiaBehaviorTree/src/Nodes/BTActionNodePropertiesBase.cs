namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Shared base for the settings of leaf (action) nodes. Version is concrete here, so derived
/// settings can pass it through to base.Version.
/// </summary>
public abstract record BTActionNodePropertiesBase : BTNodePropertiesBase
{
    public override int Version { get; set; }
}
