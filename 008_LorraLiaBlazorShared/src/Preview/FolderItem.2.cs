/*
 * Declares a sealed preview tree item for AuraFolderProperties. Nothing assigns its get-only
 * overrides, so each one reads as its type's default.
 */
using LorraLia.UI.AuraTree.ViewModels;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class FolderItem : TreeItem<AuraFolderProperties>
{
    public override bool IsLoaded { get; }

    public override int AuraCount { get; }

    public override int FolderCount { get; }

    public override AuraItemPermissions Permissions { get; }
}
