using LorraLia.Shared.Variables;

namespace LorraLia.NetworkAuras.Defaults;

/// <summary>
/// Channel that message triggers and actions use when they name none.
/// </summary>
public sealed class ChannelIdVariableEditor : DefaultVariableEditorBase
{
    public override string Name => "Channel Id";

    public override string Description => "Channel that message triggers and actions use when they name none.";
}
