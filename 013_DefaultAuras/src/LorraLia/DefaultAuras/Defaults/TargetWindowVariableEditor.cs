using LorraLia.Shared.Variables;

namespace LorraLia.DefaultAuras.Defaults;

/// <summary>
/// Window that window triggers and actions match when they name none.
/// </summary>
public sealed class TargetWindowVariableEditor : DefaultVariableEditorBase
{
    public override string Name => "Target Window";

    public override string Description => "Window that window triggers and actions match when they name none.";
}
