/*
 * Declares a sealed preview tree item over AuraBehaviorTreeProperties. With no constructor or
 * initializer, IsLoaded stays false, both counts stay zero, and Permissions keeps its default.
 */
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class BehaviorTreeItem : TreeItem<AuraBehaviorTreeProperties>
{
    public override bool IsLoaded { get; }

    public override int AuraCount { get; }

    public override int FolderCount { get; }

    public override AuraItemPermissions Permissions { get; }
}
