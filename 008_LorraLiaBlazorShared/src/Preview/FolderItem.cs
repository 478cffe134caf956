/*
 * A sealed tree item over AuraFolderProperties that is always loaded and takes both counts from
 * its parent.
 */
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Services;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class FolderItem : TreeItem<AuraFolderProperties>
{
    public override bool IsLoaded => true;

    /// <summary>
    /// Without a parent, this is 1 aura and FolderCount is 0.
    /// </summary>
    public override int AuraCount => Parent?.AuraCount ?? 1;

    public override int FolderCount => Parent?.FolderCount ?? 0;

    public override AuraItemPermissions Permissions { get; }
}
