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

    protected override void VisitLoad(LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties source)
    {
        base.VisitLoad(source);
        IsExpanded = source.IsExpanded;
    }

    protected override void VisitSave(LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties target)
    {
        base.VisitSave(target);
        target.IsExpanded = IsExpanded;
    }
}
