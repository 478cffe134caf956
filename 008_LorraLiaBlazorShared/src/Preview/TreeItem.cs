using LorraLia.UI.AuraTree.ViewModels;

namespace LorraLia.UI.Core.Services;

/// <summary>
/// One entry of an aura tree (an aura, a behavior tree or a folder); an entry placed in a folder
/// has that folder as its Parent.
/// </summary>
public abstract class TreeItem
{
    public TreeItem Parent { get; init; }

    public abstract bool IsLoaded { get; }

    public abstract int AuraCount { get; }

    public abstract int FolderCount { get; }

    public abstract AuraItemPermissions Permissions { get; }
}

/// <summary>
/// A tree entry with the properties it shows.
/// </summary>
public abstract class TreeItem<TProperties> : TreeItem
{
    public TProperties Properties { get; init; }
}
