/*
 * Three sealed tree items, each fixing TreeItem's type argument to a different properties model.
 * Their four overrides are get-only auto-properties with no initializer or constructor. They
 * therefore always read false, 0, 0 and the default AuraItemPermissions.
 */
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Core.ViewModels;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class AuraItem : TreeItem<OverlayAuraProperties>
{
    public override bool IsLoaded { get; }
    public override int AuraCount { get; }
    public override int FolderCount { get; }
    public override AuraItemPermissions Permissions { get; }
}

public sealed class BehaviorTreeItem : TreeItem<AuraBehaviorTreeProperties>
{
    public override bool IsLoaded { get; }
    public override int AuraCount { get; }
    public override int FolderCount { get; }
    public override AuraItemPermissions Permissions { get; }
}

public sealed class FolderItem : TreeItem<AuraFolderProperties>
{
    public override bool IsLoaded { get; }
    public override int AuraCount { get; }
    public override int FolderCount { get; }
    public override AuraItemPermissions Permissions { get; }
}
