using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.Shared.Items;

/// <summary>
/// A folder of the aura tree; the items whose Path is its FullPath stand under it.
/// </summary>
public sealed class EyeFolder : EyeItemBase<LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties>, IFolder
{
    public EyeFolder(IEyeSharedServices sharedServices, IEyeEntityFactory entityFactory) : base(sharedServices, entityFactory)
    {
    }

    [AuraProperty]
    public bool IsExpanded { get; set; } = true;

    /// <summary>
    /// Who may do what with the folder, its owner and its access password (hash and salt, set by the folder editor),
    /// as its saved properties hold them.
    /// </summary>
    [AuraProperty]
    public LorraLia.UI.AuraTree.ViewModels.AuraItemPermissions Permissions { get; set; } = new LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties().Permissions;

    [AuraProperty]
    public string OwnerUsername { get; set; }

    [AuraProperty]
    public string AccessPasswordHash { get; set; }

    [AuraProperty]
    public long AccessPasswordSalt { get; set; }

    protected override void VisitLoad(LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties source)
    {
        base.VisitLoad(source);
        IsExpanded = source.IsExpanded;
        Permissions = source.Permissions;
        OwnerUsername = source.OwnerUsername;
        AccessPasswordHash = source.AccessPasswordHash;
        AccessPasswordSalt = source.AccessPasswordSalt;
    }

    protected override void VisitSave(LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties target)
    {
        base.VisitSave(target);
        target.IsExpanded = IsExpanded;
        target.Permissions = Permissions;
        target.OwnerUsername = OwnerUsername;
        target.AccessPasswordHash = AccessPasswordHash;
        target.AccessPasswordSalt = AccessPasswordSalt;
    }
}
