/*
 * A sealed tree item over OverlayAuraProperties that always reports itself loaded and takes its
 * aura and folder counts from its parent.
 */
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Core.Services;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class AuraItem : TreeItem<OverlayAuraProperties>
{
    public override bool IsLoaded => true;

    /// <summary>
    /// With no parent, this falls back to 1, and FolderCount falls back to 0.
    /// </summary>
    public override int AuraCount => Parent?.AuraCount ?? 1;

    public override int FolderCount => Parent?.FolderCount ?? 0;

    public override AuraItemPermissions Permissions { get; }
}
