using LorraLia.Shared.Variables;

namespace LorraLia.AdvancedAuras.Defaults;

/// <summary>
/// Bot token that Telegram triggers and actions use when they name none.
/// </summary>
public sealed class TokenVariableEditor : DefaultVariableEditorBase
{
    public override string Name => "Telegram Bot Token";

    public override string Description => "Bot token that Telegram triggers and actions use when they name none.";
}
