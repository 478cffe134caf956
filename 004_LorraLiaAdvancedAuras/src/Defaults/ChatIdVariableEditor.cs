using LorraLia.Shared.Variables;

namespace LorraLia.AdvancedAuras.Defaults;

/// <summary>
/// Chat that Telegram triggers and actions use when they name none.
/// </summary>
public sealed class ChatIdVariableEditor : DefaultVariableEditorBase
{
    public override string Name => "Telegram Chat Id";

    public override string Description => "Chat that Telegram triggers and actions use when they name none.";
}
