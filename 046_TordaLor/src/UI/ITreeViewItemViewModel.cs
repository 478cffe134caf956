namespace TordaLor.UI;

/// <summary>
/// An item of a tree view (e.g. the aura tree or the tree of bindable properties).
/// </summary>
public interface ITreeViewItemViewModel
{
    /// <summary>
    /// What the node shows (an aura, a folder, a bindable property); its title is read from it.
    /// </summary>
    object Content { get; }
}
