namespace LorraLia.Shared.Actions;

/// <summary>
/// Saved-format version of the action settings since the actions overhaul; the actions take it as their default
/// Version.
/// </summary>
public static class SwitchActionsVersion
{
    public const int ActionsOverhaulVersion = 2;
}
