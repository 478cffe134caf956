using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using LorraLia.Shared;
using ReactiveUI;
using TordaLor.UI;

namespace LorraLia.UI.AuraTree.ViewModels;

/// <summary>
/// An item of the aura tree (a folder, an aura or a behavior tree) as the tree shows it; Content is the item.
/// </summary>
public abstract class EyeItemTreeViewItemViewModel : TreeViewItemViewModel, ITreeViewItemViewModelWithIcon
{
    protected EyeItemTreeViewItemViewModel(IEyeItem item)
    {
        Content = item;
        RaisePropertiesWhen(item.WhenAnyValue(x => x.Name).Skip(1).Select(_ => nameof(DisplayName)));
    }

    public IEyeItem Item => (IEyeItem) Content;

    public string DisplayName => Item.Name;
}

public sealed class FolderTreeViewItemViewModel : EyeItemTreeViewItemViewModel, IDirectoryTreeViewItemViewModel
{
    public FolderTreeViewItemViewModel(IFolder folder) : base(folder)
    {
    }
}

public sealed class AuraTreeViewItemViewModel : EyeItemTreeViewItemViewModel
{
    public AuraTreeViewItemViewModel(IAura aura) : base(aura)
    {
    }
}

public sealed class BehaviorTreeTreeViewItemViewModel : EyeItemTreeViewItemViewModel
{
    public BehaviorTreeTreeViewItemViewModel(IBehaviorTree tree) : base(tree)
    {
    }
}

/// <summary>
/// A node of the web aura tree: what it shows (Content, the item's view model, whose name is the node's title) and
/// the nodes under it.
/// </summary>
public sealed record WebAuraTreeNode(EyeItemTreeViewItemViewModel Content, IReadOnlyList<WebAuraTreeNode> Children) : ITreeViewItemViewModel
{
    object ITreeViewItemViewModel.Content => Content;
}
