/*
 * Template key constants; nameof makes each value equal its field name, so renaming a field
 * changes the key.
 */
namespace LorraLia.Shared;

public static class WellKnownTemplateKeys
{
    public const string SecondaryPanelTabTitle = nameof(SecondaryPanelTabTitle);
    public const string MainPanelActivityButton = nameof(MainPanelActivityButton);
    public const string MainPanelTabTitle = nameof(MainPanelTabTitle);
}
