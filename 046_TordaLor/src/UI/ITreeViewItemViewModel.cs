namespace TordaLor.UI;

/// <summary>
/// An item of a tree view (e.g. the aura tree or the tree of bindable properties).
/// </summary>
public interface ITreeViewItemViewModel
{
}
