using LorraLia.Shared.Variables;

namespace LorraLia.AdvancedAuras.Defaults;

/// <summary>
/// Proxy that Telegram triggers and actions connect through when they name none.
/// </summary>
public sealed class ProxyVariableEditor : DefaultVariableEditorBase
{
    public override string Name => "Telegram Proxy";

    public override string Description => "Proxy that Telegram triggers and actions connect through when they name none.";
}
