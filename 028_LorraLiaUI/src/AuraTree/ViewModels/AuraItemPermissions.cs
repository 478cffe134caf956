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
    LocalOnly,
    /// <summary>
    /// Permission sets of folders, combined with bitwise OR: None lets others read only, All gives
    /// every permission.
    /// </summary>
    None = Default,
    Owner_FullAccess = 1 << 3,
    Everyone_ViewOnly = 1 << 4,
    All = Owner_FullAccess | Everyone_ViewOnly
}
