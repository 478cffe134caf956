/*
 * Declares a sealed preview tree item over OverlayAuraProperties. Its overridden get-only
 * properties have no initializer or constructor here, so they keep their default values.
 */
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Models;

namespace LorraLia.Blazor.Shared.Preview;

public sealed class AuraItem : TreeItem<OverlayAuraProperties>
{
    public override bool IsLoaded { get; }

    public override int AuraCount { get; }

    public override int FolderCount { get; }

    public override AuraItemPermissions Permissions { get; }
}
