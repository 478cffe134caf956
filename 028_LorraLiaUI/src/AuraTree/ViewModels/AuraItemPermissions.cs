namespace LorraLia.UI.AuraTree.ViewModels;

/// <summary>
/// Default is 0, so an unset or missing value reads as Default.
/// </summary>
public enum AuraItemPermissions
{
    Default,
    Configurable,
    ReadOnly,
    Private,
    LocalOnly
}
