/*
 * A sealed tree item over AuraBehaviorTreeProperties that is always loaded and reads its aura and
 * folder counts from its parent.
 */
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Core.Services;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class BehaviorTreeItem : TreeItem<AuraBehaviorTreeProperties>
{
    public override bool IsLoaded => true;

    /// <summary>
    /// With no parent, the counts are 1 aura and 0 folders.
    /// </summary>
    public override int AuraCount => Parent?.AuraCount ?? 1;

    public override int FolderCount => Parent?.FolderCount ?? 0;

    public override AuraItemPermissions Permissions { get; }
}
