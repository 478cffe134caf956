using TordaLor.Scaffolding;

namespace TordaLor.UI;

/// <summary>
/// Base of the tree items; Content raises PropertyChanged, so views showing the node's title follow it.
/// </summary>
public abstract class TreeViewItemViewModel : DisposableReactiveObject, ITreeViewItemViewModel
{
    private object content;

    public object Content
    {
        get => content;
        set => RaiseAndSetIfChanged(ref content, value);
    }
}

/// <summary>
/// A tree item that holds other items (a folder, a group of bindable properties).
/// </summary>
public interface IDirectoryTreeViewItemViewModel : ITreeViewItemViewModel
{
}

/// <summary>
/// A tree item shown with an icon and a display name of its own.
/// </summary>
public interface ITreeViewItemViewModelWithIcon : ITreeViewItemViewModel
{
    string DisplayName { get; }
}
