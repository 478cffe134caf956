namespace LorraLia.UI.Core.Models;

/// <summary>
/// Id of an item of the aura tree (aura, folder, behavior tree, macro).
/// </summary>
public readonly record struct EyeItemId(string Value)
{
    public override string ToString() => Value;
}
