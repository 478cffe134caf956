using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Bindings;
using ReactiveUI;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.AuraTree.ViewModels;

/// <summary>
/// The aura tree over the shared services' folders, auras and behavior trees: an item sits under its ParentFolder,
/// items without one are the top nodes. The tree is built again on each change of the lists or of FilterText; the
/// selection follows its item.
/// </summary>
public sealed class WebAuraTreeAdapter : DisposableReactiveObjectWithLogger, IWebAuraTreeAdapter
{
    private readonly IEyeSharedServices sharedServices;
    private readonly Dictionary<IEyeItem, EyeItemTreeViewItemViewModel> viewModels = new();
    private IReadOnlyList<ITreeViewItemViewModel> items = Array.Empty<ITreeViewItemViewModel>();
    private ITreeViewItemViewModel selectedItem;
    private string filterText = string.Empty;

    public WebAuraTreeAdapter(IEyeSharedServices sharedServices)
    {
        this.sharedServices = sharedServices;
        Observable.Merge(
                sharedServices.Folders.Connect().Select(_ => Unit.Default),
                sharedServices.Auras.Connect().Select(_ => Unit.Default),
                sharedServices.BehaviorTrees.Connect().Select(_ => Unit.Default),
                this.WhenAnyValue(x => x.FilterText).Select(_ => Unit.Default))
            .Subscribe(_ => Rebuild())
            .AddTo(Anchors);
    }

    public IReadOnlyList<ITreeViewItemViewModel> Items
    {
        get => items;
        private set => RaiseAndSetIfChanged(ref items, value);
    }

    public ITreeViewItemViewModel SelectedItem
    {
        get => selectedItem;
        set => RaiseAndSetIfChanged(ref selectedItem, value);
    }

    public string FilterText
    {
        get => filterText;
        set => RaiseAndSetIfChanged(ref filterText, value ?? string.Empty);
    }

    /// <summary>
    /// The item's node, searched through the whole tree; null when the tree doesn't show it.
    /// </summary>
    public WebAuraTreeNode FindNode(IEyeItem item)
    {
        return Flatten(Items.OfType<WebAuraTreeNode>()).FirstOrDefault(x => ReferenceEquals(x.Content.Item, item));
    }

    private void Rebuild()
    {
        lock (viewModels)
        {
            var all = sharedServices.Folders.Items.Cast<IEyeItem>()
                .Concat(sharedServices.Auras.Items)
                .Concat(sharedServices.BehaviorTrees.Items)
                .ToList();
            foreach (var removed in viewModels.Keys.Except(all).ToList())
            {
                viewModels[removed].Dispose();
                viewModels.Remove(removed);
            }

            var selected = (selectedItem as WebAuraTreeNode)?.Content.Item;
            Items = Build(all, null);
            SelectedItem = selected == null ? null : FindNode(selected);
        }
    }

    private IReadOnlyList<WebAuraTreeNode> Build(IReadOnlyList<IEyeItem> all, IFolder parent)
    {
        return all
            .Where(x => ReferenceEquals(x.ParentFolder, parent))
            .Select(x => new WebAuraTreeNode(GetViewModel(x), x is IFolder folder ? Build(all, folder) : Array.Empty<WebAuraTreeNode>()))
            .Where(x => x.Children.Any() || (x.Content.DisplayName ?? string.Empty).Contains(filterText, StringComparison.OrdinalIgnoreCase))
            .ToList();
    }

    private EyeItemTreeViewItemViewModel GetViewModel(IEyeItem item)
    {
        if (!viewModels.TryGetValue(item, out var viewModel))
        {
            viewModel = item switch
            {
                IFolder folder => new FolderTreeViewItemViewModel(folder),
                IAura aura => new AuraTreeViewItemViewModel(aura),
                IBehaviorTree tree => new BehaviorTreeTreeViewItemViewModel(tree),
                _ => throw new NotSupportedException($"Unknown tree item {item}")
            };
            viewModels[item] = viewModel;
        }

        return viewModel;
    }

    private static IEnumerable<WebAuraTreeNode> Flatten(IEnumerable<WebAuraTreeNode> nodes)
    {
        return nodes.SelectMany(x => new[] { x }.Concat(Flatten(x.Children)));
    }
}
